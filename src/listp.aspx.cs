/*
 * Grid page: Page_Load binds GridView1 only while it has no header row, then renders that header
 * row inside a thead section.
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
    public partial class listcustomers : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }
    }
}
