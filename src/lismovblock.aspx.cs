/*
 * Binds GridView1 only while it has no header row and renders that row as a thead; dsBlocos
 * receives idlote from the query string and the session's codcoligada.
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
    public partial class lismovblock : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }

        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Parameters are set by position; a missing idlote or codcoligada makes ToString
            // throw.
            e.Command.Parameters[0].Value = Request.QueryString["idlote"].ToString();
            e.Command.Parameters[1].Value = Session["codcoligada"].ToString();
        }
    }
}
