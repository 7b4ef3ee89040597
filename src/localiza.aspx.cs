/*
 * Lists location codes and descriptions for the session's coligada in GridView1, fed by the
 * dsCarga data source. Page_Load only makes sure the grid has a header row and marks it as a table
 * header section. btnBusca_Click swaps dsCarga's query for an exact code match or a description
 * match, depending on which posted field holds more than one character. limpa resets the grid to
 * an unfiltered list. Every handler rebinds and then sets the header section again, because a
 * fresh bind rebuilds the header row.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class localiza : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The grid is bound here only when it has no header yet, so that the next line has a
            // header row to mark.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection
                    = TableRowSection.TableHeader;
        }

        protected void btnBusca_Click(object sender, EventArgs e)
        {
            // The code field takes priority: the description search runs only when input_pedido
            // has one character or fewer. A single-character entry in either field triggers no
            // search at all.
            if (Request.Form["input_pedido"].Length > 1)
            {
                dsCarga.SelectCommand = "SELECT CODLOCALIZACAO CODIGO,  DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODLOCALIZACAO=@codigo AND  CODCOLIGADA= " + Session["codcoligada"].ToString();
                dsCarga.SelectParameters.Clear();
                // Clearing first leaves exactly one parameter, codigo, in the collection before
                // the value from the posted form is added.
                dsCarga.SelectParameters.Add("codigo", Request.Form["input_pedido"]);
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection
                 = TableRowSection.TableHeader;
            }
            else if (Request.Form["input_data"].Length > 1)
            {
                dsCarga.SelectCommand = "SELECT  CODLOCALIZACAO CODIGO,  DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE DESCRICAO LIKE @descricao AND  CODCOLIGADA= " + Session["codcoligada"].ToString();
                dsCarga.SelectParameters.Clear();
                // The description text is passed exactly as typed with no wildcards added. For
                // example, "mesa" only finds descriptions LIKE "mesa" unless the user types % or _
                // themselves.
                dsCarga.SelectParameters.Add("descricao", Request.Form["input_data"]);
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection
                    = TableRowSection.TableHeader;
            }
        }

        protected void limpa(object sender, EventArgs e)
        {
            // The reset query takes TOP 20 with no ORDER BY, so the database decides which 20
            // locations appear.
            dsCarga.SelectCommand = "SELECT top 20  CODLOCALIZACAO CODIGO,  DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE  CODCOLIGADA= " + Session["codcoligada"].ToString();
            dsCarga.DataBind();
            GridView1.DataBind();
            GridView1.HeaderRow.TableSection
                    = TableRowSection.TableHeader;
        }
    }
}
