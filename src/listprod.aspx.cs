/*
 * Grid page behind a session check: GridView1 binds only while it has no header row, that row
 * renders as a thead, and dsBase's first parameter is the session's codcoligada.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class listprod : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

            // An expired session ends the response with a message only, before the grid is bound.
            if (Session["autenticated"] == null)
            {
                Response.Clear();
                Response.Write("Sessão expirada. Faça novamente o login");
                Response.End();
            }

            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }
        protected void dsBase_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // A missing codcoligada entry makes ToString throw while the grid's query is being
            // prepared.
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }
    }
}
