/*
 * Searches KPOSTO rows for the session's company, either by exact code from the posted
 * input_pedido field or by description from input_data, and can reset to the full list. Each
 * search rewrites the data source's parameters and command, then rebinds the grid and marks its
 * header row as thead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using Zaltator;




namespace Zaltator
{
    public partial class postos : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

                if (GridView1.HeaderRow == null) GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }




        protected void btnBusca_Click(object sender, EventArgs e)
        {
            // The code search takes precedence. Each field needs at least two characters;
            // otherwise the grid is left as it was.
            if (Request.Form["input_pedido"].Length > 1)
            {
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("CODPOSTO", Request.Form["input_pedido"]);
                dsCarga.SelectParameters.Add("CODCOLIGADA", Session["codcoligada"].ToString());
                dsCarga.SelectCommand = "SELECT CODPOSTO CODIGO,CODCCUSTO,LOCALESTOQUEINTERMEDIARIO, CODDEPARTAMENTO, DSCPOSTO DESCRICAO FROM KPOSTO(NOLOCK) WHERE CODPOSTO=@CODPOSTO AND  CODCOLIGADA= @CODCOLIGADA";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            }
            else if (Request.Form["input_data"].Length > 1)
            {
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("DSCPOSTO", Request.Form["input_data"]);
                dsCarga.SelectParameters.Add("CODCOLIGADA", Session["codcoligada"].ToString());
                // The text reaches LIKE exactly as typed, so it matches partially only if the user
                // includes % or _.
                dsCarga.SelectCommand = "SELECT CODPOSTO CODIGO,CODCCUSTO,CODDEPARTAMENTO,LOCALESTOQUEINTERMEDIARIO, DSCPOSTO DESCRICAO FROM KPOSTO(NOLOCK) WHERE DSCPOSTO LIKE @DSCPOSTO AND  CODCOLIGADA= @CODCOLIGADA";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            }
        }

        protected void limpa(object sender, EventArgs e)
        {
            dsCarga.SelectParameters.Clear();
            dsCarga.SelectParameters.Add("CODCOLIGADA", Session["codcoligada"].ToString());
            // The reset lists only code and description, fewer columns than either search returns.
            dsCarga.SelectCommand = "SELECT CODPOSTO CODIGO, DSCPOSTO DESCRICAO FROM KPOSTO(NOLOCK) WHERE  CODCOLIGADA= @CODCOLIGADA";
            dsCarga.DataBind();
            GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }
    }

}
