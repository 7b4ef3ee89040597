/*
 * On every request, binds GridView1 when its header row is still missing, then marks the header as
 * TableHeader so it is rendered inside a thead element.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.Configuration;


namespace Zaltator
{
    public partial class droplotes : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.GridView1.HeaderRow == null) this.GridView1.DataBind();
            this.GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }
    }
}
