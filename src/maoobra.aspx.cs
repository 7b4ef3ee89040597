/*
 * Lists labour records from KMAOOBRA for the session's coligada in GridView1 through dsCarga, with
 * CODMO and NOMEFUNC aliased to CODIGO and DESCRICAO. Page_Load only ensures a header row exists
 * and marks it as the table header section. btnBusca_Click searches by code or by name, depending
 * on which posted field has more than one character. limpa shows every record ordered by name.
 * Each handler rebinds and sets the header section again, because binding rebuilds the header row.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class maoobra : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The grid is bound here only when no header exists yet, so the assignment below has a
            // header row to mark.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection
                    = TableRowSection.TableHeader;
        }

        protected void btnBusca_Click(object sender, EventArgs e)
        {
            // The code field wins: the name search runs only when input_pedido has at most one
            // character. Single-character entries in either field trigger no search.
            if (Request.Form["input_pedido"].Length > 1)
            {
                // The code is compared with LIKE using the raw input, so the match is exact unless
                // the user types % or _.
                dsCarga.SelectCommand = "SELECT CODMO CODIGO, NOMEFUNC DESCRICAO FROM KMAOOBRA A(NOLOCK) WHERE CODCOLIGADA= " + Session["codcoligada"].ToString() + " AND CODMO LIKE @codigo";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("codigo", Request.Form["input_pedido"].ToString());
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection
                 = TableRowSection.TableHeader;
            }
            else if (Request.Form["input_data"].Length > 1)
            {
                dsCarga.SelectCommand = "SELECT CODMO CODIGO, NOMEFUNC DESCRICAO FROM KMAOOBRA A(NOLOCK) WHERE CODCOLIGADA= " + Session["codcoligada"].ToString() + " AND NOMEFUNC LIKE @nome";
                dsCarga.SelectParameters.Clear();
                // The name is also passed without wildcards. For example, "Ana" finds only
                // NOMEFUNC values LIKE "Ana", not "Ana Silva".
                dsCarga.SelectParameters.Add("nome", Request.Form["input_data"].ToString());
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection
                    = TableRowSection.TableHeader;
            }
        }

        protected void limpa(object sender, EventArgs e)
        {
            // Unlike the searches, the reset has no row limit and sorts alphabetically by
            // NOMEFUNC.
            dsCarga.SelectCommand = "SELECT CODMO CODIGO, NOMEFUNC DESCRICAO FROM KMAOOBRA A(NOLOCK) WHERE CODCOLIGADA= " + Session["codcoligada"].ToString() + " ORDER BY NOMEFUNC";
            dsCarga.DataBind();
            GridView1.DataBind();
            GridView1.HeaderRow.TableSection
                    = TableRowSection.TableHeader;
        }
    }
}
