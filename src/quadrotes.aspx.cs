/*
 * Lists records in GridView1 and lets a user holding the delprancha resource delete one by id from
 * ZZALTATOR405, reloading the page afterward; other users get an alert.
 */
using Sofint.Lib;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using Zaltator.classes;

namespace Zaltator
{
    public partial class quadrotes : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding first when there is no header row makes sure HeaderRow exists, so it can be
            // moved into a thead section.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = System.Web.UI.WebControls.TableRowSection.TableHeader;
        }
        protected void delete(object sender, EventArgs e)
        {
            System.Web.UI.WebControls.Button buttonthatwassent = (System.Web.UI.WebControls.Button)sender;
            string id = buttonthatwassent.CommandArgument;
            Security obj = new Security();
            // The id comes from the button's CommandArgument, and the permission check uses the
            // session user as stored, not upper-cased.
            if (obj.CheckRecurso("delprancha", Session["user"].ToString()))
            {
                SqlConnection myConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                SqlCommand myCommand = new SqlCommand("DELETE FROM ZZALTATOR405 WHERE ID = @id", myConnection);
                myCommand.Parameters.AddWithValue("@id", (object)id ?? DBNull.Value);
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
                Response.Redirect(Request.Url.ToString());
            }
            else {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "alert('Usuário sem permissão para excluir registros desta tabela !')", true);
            }
        }
    }
}
