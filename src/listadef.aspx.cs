/*
 * Binds GridView1 on any request where it has no header yet, because HeaderRow stays null until
 * binding. It then marks the header row as TableHeader so it renders in a thead element.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Zaltator
{
    public partial class listadef : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = System.Web.UI.WebControls.TableRowSection.TableHeader;
        }
    }
}
