/*
 * Searches VWZALTATOR123 by any combination of order, loading date range and codcfo, and shows the
 * rows in GridView1 inside UpdatePanel2. btnBusca_Click starts from WHERE 1=1 so that each filter
 * can be added with AND. A filter is used only when its field is longer than one character, and
 * the date range needs both ends. With every field empty, the search returns every row of the
 * view.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Zaltator
{
    public partial class cargami : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        protected void btnBusca_Click(object sender, EventArgs e)
        {

            // Any of the form fields read below that is not posted is null, and its Length check
            // throws.
            string _s = "SELECT * FROM VWZALTATOR123 WHERE 1=1 ";

            if (Request.Form["input_pedido"].Length > 1)
                _s += " AND PEDIDO = '" + Request.Form["input_pedido"].Replace("'", "''") + "' ";

            // Both dates are parsed with the server culture and written as yyyyMMdd, so the range
            // includes both ends. For example, a range from the 1st to the 5th includes both the
            // 1st and the 5th. An unparsable date throws FormatException.
            if (Request.Form["input_data1"].Length > 1 && Request.Form["input_data2"].Length > 1)
                _s += "  AND DATACARREGAMENTO >='" + Convert.ToDateTime(Request.Form["input_data1"]).ToString("yyyyMMdd") + "' AND DATACARREGAMENTO <='" + Convert.ToDateTime(Request.Form["input_data2"]).ToString("yyyyMMdd") + "' ";

            if (Request.Form["codcfo"].Length > 1)
                _s += "  AND CODCFO ='" + Request.Form["codcfo"].Replace("'", "''")+"'";

            dsCarga.SelectCommand = _s;
            dsCarga.DataBind();
            GridView1.DataBind();
            UpdatePanel2.Update();
            // Rebinding recreates the header row, so it is moved into the thead section again.
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }

    }
}
