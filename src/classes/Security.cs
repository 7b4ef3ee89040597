/*
 * Decides whether a user may open the requested page or use a named resource. A resource is
 * allowed when ZZALTATORPERMIS holds at least one row for it and the user, and Default.aspx is
 * always allowed.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Web;

namespace Zaltator.classes
{
    /// <summary>
    /// Permissoes do usuario (paginas e recursos), gravadas por webservices postpermis em ZZALTATORPERMIS
    /// </summary>
    public class Security
    {
        public bool CheckUserPage(string USER)
        {
            // Only the file name counts, so pages in different folders with the same name share
            // one permission row.
            String nomepag = Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath);
            if (nomepag.Equals("Default.aspx", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return CheckRecurso(nomepag, USER);
        }

        public bool CheckRecurso(string recurso, string usuario)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM ZZALTATORPERMIS WHERE RECURSO=@RECURSO AND CODUSUARIO=@CODUSUARIO", conn);
                cmd.Parameters.AddWithValue("@RECURSO", recurso);
                cmd.Parameters.AddWithValue("@CODUSUARIO", usuario);
                conn.Open();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }
    }
}
