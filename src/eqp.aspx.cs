/*
 * Lists equipment codes and descriptions for the session's company, filtering by exact code or by
 * a description pattern read from raw form fields. Each handler replaces the data source's query
 * and parameters, rebinds the grid, then marks its header row as a table head section, which needs
 * that row to exist.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Sofint.Lib;
using System.Web.UI.HtmlControls;


namespace Zaltator
{
    public partial class eqp : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


            // Binds only when no header row exists yet, so the row is usually present before it is
            // marked as the table head.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;



        }


        protected void btnBusca_Click(object sender, EventArgs e)

        {
            // The code field is checked first and needs at least two characters; only if it fails
            // is the description field tried under the same rule, and if neither passes the grid
            // is left unchanged.
            if (Request.Form["input_pedido"].Length > 1)
            {
                dsCarga.SelectCommand = @"SELECT CODEQUIPAMENTO CODIGO, DSCEQUIPAMENTO DESCRICAO FROM KEQUIPAMENTO(NOLOCK) WHERE CODEQUIPAMENTO=@codequipamento AND  CODCOLIGADA= @codcoligada";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("codequipamento", Request.Form["input_pedido"]);
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            }
            else
            {
                if (Request.Form["input_data"].Length > 1) {
                    dsCarga.SelectCommand = @"SELECT CODEQUIPAMENTO CODIGO, DSCEQUIPAMENTO DESCRICAO FROM KEQUIPAMENTO(NOLOCK) WHERE DSCEQUIPAMENTO LIKE @descricao AND  CODCOLIGADA= @codcoligada";
                    dsCarga.SelectParameters.Clear();
                    // The description goes to LIKE as typed, so any wildcards come from the user's
                    // input.
                    dsCarga.SelectParameters.Add("descricao", Request.Form["input_data"]);
                    dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                    dsCarga.DataBind();
                    GridView1.DataBind();
                    GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                }
            }
        }
        protected void limpa(object sender, EventArgs e)
        {

            // Drops both filters and shows every equipment row for the session's company.
            dsCarga.SelectCommand = @"SELECT CODEQUIPAMENTO CODIGO, DSCEQUIPAMENTO DESCRICAO FROM KEQUIPAMENTO(NOLOCK) WHERE   CODCOLIGADA= @codcoligada";
            dsCarga.SelectParameters.Clear();
            dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
            dsCarga.DataBind();
            GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }



    }

}
