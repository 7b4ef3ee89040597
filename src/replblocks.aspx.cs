/*
 * Shows GridView1 bound to its data source, binding it when needed so its header row renders
 * inside a thead section.
 */
using Sofint.Lib;
using System;
using System.Web;
using System.Web.UI;

namespace Zaltator
{
    public partial class replblocks : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = System.Web.UI.WebControls.TableRowSection.TableHeader;
        }

    }
}
