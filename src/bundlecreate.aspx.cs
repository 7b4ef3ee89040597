/*
 * Guards the page by session and by per-user permission, and holds the page's event handlers.
 * Page_Load redirects visitors without a session login to the login page. It then calls
 * Security.CheckUserPage with the upper-cased user name, and on refusal it replaces the output
 * with a permission message and ends the response. btnBusca reads the first location code with
 * TIPOLOCAL 'A' for the session codcoligada.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Zaltator.classes;

namespace Zaltator
{
    public partial class bundlecreate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["autenticated"] == null)
            {
                Response.Redirect("~/login.aspx");
            }
            //security
           Security sec=new Security();
                        // The redirect above ends the request, so this check runs only when a
                        // session login exists and Session["user"] is expected to be set.
                        if (!sec.CheckUserPage(Session["user"].ToString().ToUpper()))
            {
                Response.Clear();
                Response.Write("Usuário sem permissão para acessar este recurso !");
                // Response.End stops the page here, so no event handler or rendering follows a
                // refused check.
                Response.End();
            }
        }



        protected void btnBusca(object sender, EventArgs e)
        {

            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand scmd = new SqlCommand("", cn);
            cn.Open();
            scmd.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + Session["codcoligada"].ToString() + " AND TIPOLOCAL='A' ";
            string codloc = scmd.ExecuteScalar().ToString();
            cn.Close();
        }


        protected void dsPolitriz_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
        }

        protected void dsLocal_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
           
        }
    }
}
