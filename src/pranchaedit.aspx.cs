/*
 * Blocks the page for users that the security check rejects, before anything opened through the
 * query string renders.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using Zaltator;

using Zaltator.classes;


namespace Zaltator
{
    public partial class pranchaedit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //segurança para controle de acesso antes  de permitir abertura das janelas via querystring

            Security sec = new Security();
                        
            // Requires a user in the session. On rejection, the output is replaced by a message
            // naming the user and the response ends.
            if (!sec.CheckUserPage(Session["user"].ToString().ToUpper()))
            {
                Response.Clear();
                Response.Write("[" + Session["user"].ToString().ToUpper() + "] Usuário sem permissão para acessar este recurso !");
                Response.End();
            }
        }
    }
}
