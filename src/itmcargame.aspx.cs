/*
 * Lists the items of one movement. dsItens_Selecting fills the first query parameter from the
 * required idmov query value, and Page_Load binds the grid if needed so its header renders as
 * thead.
 */
using System;
using System.Web.UI;

namespace Zaltator
{
    public partial class itmcargame : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = System.Web.UI.WebControls.TableRowSection.TableHeader;
        }

        protected void dsItens_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["idmov"].ToString();
        }
    }
}
