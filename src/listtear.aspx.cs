/*
 * Grid page that binds GridView1 while it has no header row and renders that row as a thead, then
 * checks the session.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace Zaltator
{
    public partial class listtear : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

            // Runs after binding, so the query has already executed when an expired session's
            // response is replaced.
            if (Session["autenticated"] == null)
            {
                Response.Clear();
                Response.Write("Sessão expirada. Faça novamente o login");
                Response.End();
            }
        }
    }
}
