/*
 * Lists up to 50 ZLOTEPRDAUXMAIN rows of the session company, found by box number or by inclusion
 * date, or shows the latest ones. Each handler swaps dsCarga's select command and parameters,
 * rebinds the grid, and marks its header row as thead again, because a fresh bind rebuilds the
 * rows.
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
    public partial class cvtr : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binds once if no header row exists yet, so the header can be rendered as thead.
            if (this.GridView1.HeaderRow == null) this.GridView1.DataBind();
            this.GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }
        protected void btnBusca_Click(object sender, EventArgs e)
        {
            // The box number takes priority over the date when both are filled. Each needs more
            // than one character, and otherwise nothing is rebound.
            if(Request.Form["input_pedido"].Length > 1)
            {
                // NUMBOX is returned again as CODIGO alongside all columns. TOP 50 has no ORDER BY
                // here, so which rows are returned is not fixed.
                dsCarga.SelectCommand = "SELECT TOP 50 NUMBOX CODIGO, * FROM ZLOTEPRDAUXMAIN(NOLOCK)  WHERE NUMBOX = @numbox AND  CODCOLIGADA= @codcoligada";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("numbox", Request.Form["input_pedido"]);
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            }
            
            else if (Request.Form["input_data"].Length > 1)
            {
                // CONVERT(DATE, ...) drops the time, so every entry from the posted day matches.
                // The posted text is compared after SQL Server converts it, so its format must be
                // one the server accepts as a date.
                dsCarga.SelectCommand = "SELECT TOP 50 NUMBOX CODIGO, * FROM ZLOTEPRDAUXMAIN(NOLOCK)  WHERE CONVERT(DATE, DATAINCLUSAO) = @data AND  CODCOLIGADA= @codcoligada";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("data", Request.Form["input_data"]);
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            }
            
       }

        /// <summary>
        /// Resets the list to the 50 most recent rows by DATAINCLUSAO and ignores the search
        /// fields.
        /// </summary>
        protected void limpa(object sender, EventArgs e)
        {
            dsCarga.SelectCommand = "SELECT TOP 50 NUMBOX CODIGO, * FROM ZLOTEPRDAUXMAIN(NOLOCK)  WHERE   CODCOLIGADA= @codcoligada ORDER BY DATAINCLUSAO DESC";
            dsCarga.SelectParameters.Clear();
            dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
            dsCarga.DataBind();
            GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        
    }
}
