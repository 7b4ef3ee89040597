/*
 * Makes the grid render its header row inside a thead section on every load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class aptbnfprd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // HeaderRow is null until the grid has been bound, so it is bound first.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }
    }
}
