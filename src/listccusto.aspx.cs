/*
 * Grid page: GridView1 binds only while it has no header row, and that row renders as a thead;
 * dsBase's first parameter is the session's codcoligada, set by position.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace Zaltator
{
    public partial class listccusto : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        protected void dsBase_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }

    }
}
