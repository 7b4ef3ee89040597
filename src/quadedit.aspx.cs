/*
 * Guards the edit page: on each load the session user, upper-cased, is checked with
 * Security.CheckUserPage. Without permission, the response is replaced by a message naming that
 * user and then ended.
 */
using Sofint.Lib;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Zaltator.classes;

namespace Zaltator
{
    public partial class quadedit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Security obj = new Security();
            if (!obj.CheckUserPage(Session["user"].ToString().ToUpper()))
            {
                Response.Clear();
                Response.Write("["+Session["user"].ToString().ToUpper()+"] Usuário sem permissão para acessar este recurso !");
                Response.End();
            }
        }
    }
}
