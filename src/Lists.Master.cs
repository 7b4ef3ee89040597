/*
 * Master page guard: on load without an "autenticated" session entry, the response is cleared,
 * replaced by a session-expired message and ended.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class Lists : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["autenticated"] == null)
            {
                Response.Clear();
                Response.Write("Sessão expirada. Faça novamente o login");
                Response.End();
            }
        }
    }
}
