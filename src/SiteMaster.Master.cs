/*
 * Frames every content page: requests without the autenticated session flag go to the login page,
 * the upper-cased user name is shown and exposed to client script as geraluser, one of two
 * navigation bars is chosen by page file name, and Security.CheckUserPage decides whether the user
 * stays or is sent to Default.aspx with param=denied.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using Zaltator.classes;

namespace Zaltator
{
    public partial class SiteMaster : MasterPage
    {

        protected void Page_Load(object sender, System.EventArgs e)
        {
         
            if (this.Session["autenticated"] == null)
            {

                // Redirect with one argument ends the request, so the steps below run only when
                // the session flag is set.
                this.Response.Redirect("~/login.aspx");
            }
            loggeduser.Text = this.Session["user"].ToString().ToUpper();

            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", ";var coligadaglobal=0; var geraluser='" + this.Session["user"].ToString().ToUpper() + "'; ", true);

            String nomepag = Path.GetFileName(Request.Url.AbsolutePath);
            // This is an exact, case-sensitive match on the requested file name, and these detail
            // pages show navbarsingle instead of navbarmain.
            if (nomepag == "invblockdet.aspx" || nomepag == "bundledet.aspx" || nomepag == "detmovprd.aspx" || nomepag == "reservationdet.aspx" || nomepag == "OrderBlockDet.aspx" || nomepag == "cargamedet.aspx")
            {
                navbarmain.Visible = false;
                navbarsingle.Visible = true;
            }
            else
            {
                navbarmain.Visible = true;
                navbarsingle.Visible = false;
            }

            Page.Title = "ZaltaTor   -  Versão " + Utils.Versao;

            Security sec = new Security();

            if (!(sec.CheckUserPage(this.Session["user"].ToString().ToUpper())))
            {
                this.Response.Redirect("Default.aspx?param=denied");
            }


        }
    }


}
