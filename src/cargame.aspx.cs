/*
 * Searches VWZALTATOR121 by order number or by loading date and shows the rows in GridView1 inside
 * UpdatePanel2. btnBusca_Click gives the order field priority. A posted pedido longer than one
 * character is used first, then a date longer than one character. If neither applies, the grid
 * keeps its previous query. After each rebind, UpdatePanel2.Update refreshes that partial region.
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
    public partial class cargame : System.Web.UI.Page
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }

        protected void btnBusca_Click(object sender, EventArgs e)
        {
            
            
            if (Request.Form["input_pedido"].Length > 1)
            {

                // Quotes in the order are doubled so the value stays inside the literal.
                dsCarga.SelectCommand = "SELECT * FROM VWZALTATOR121 WHERE PEDIDO='" + Request.Form["input_pedido"].Replace("'", "''") + "'  ";
                dsCarga.DataBind();
                GridView1.DataBind();
                UpdatePanel2.Update();
                
            }
            else if (Request.Form["input_data"].Length > 1)
            {

                // The date is compared exactly as posted, without parsing, so it has to match the
                // view's DATACARREGAMENTO format.
                dsCarga.SelectCommand = "SELECT * FROM VWZALTATOR121 WHERE DATACARREGAMENTO='" + Request.Form["input_data"].Replace("'", "''") + "'  ";
                dsCarga.DataBind();
                GridView1.DataBind();
                UpdatePanel2.Update();

            }

        }

    
    }
}
