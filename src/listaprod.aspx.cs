/*
 * Search page for authenticated sessions. Page_Load redirects to the login page when
 * "autenticated" is missing; otherwise it binds GridView1 while it has no header row and marks
 * that row as a thead. btnbuscacustomer_Click rebuilds the connection34 query from the posted
 * input_nome or input_pais field. It then rebinds the grid, refreshes UpdatePanel2 and registers a
 * DataTable setup script.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using Newtonsoft.Json;

namespace Zaltator
{
    public partial class listaprod : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {


            if (Session["autenticated"] == null)
            {
                Response.Redirect("~/login.aspx");
            }

            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }

        protected void btnbuscacustomer_Click(object sender, EventArgs e)
        {

            // Both fields must be present in the post, since a missing one makes Length throw;
            // with both empty nothing is searched.
            if (Request.Form["input_nome"].Length == 0 && Request.Form["input_pais"].Length == 0)
            {
                return;
            }
            else if (Request.Form["input_nome"].Length > 1)
            {
                // Name search wins when both fields are filled and needs two or more characters.
                // The value reaches LIKE unchanged, so partial matches need a typed %, and
                // CODCOLIGADA IN (0, ...) also returns rows stored under 0.
                connection34.SelectCommand = "SELECT TOP 200  IDPRD, CODIGOPRD, UPPER(NOMEFANTASIA) NOMEFANTASIA, CODUNDCONTROLE,\r\n                                              SALDOGERALFISICO,\r\n   CASE WHEN INATIVO='1' THEN 'Inativo' ELSE 'Ativo' END AS STATUS\r\nFROM TPRD(NOLOCK)\r\n                                                WHERE  CODCOLIGADA IN (0,@codcoligada)  AND NOMEFANTASIA LIKE @nome ORDER BY NOMEFANTASIA";
                // Cleared first so repeated searches do not stack parameters.
                connection34.SelectParameters.Clear();
                connection34.SelectParameters.Add(new Parameter("codcoligada", TypeCode.String, Session["codcoligada"].ToString()));
                connection34.SelectParameters.Add(new Parameter("nome", TypeCode.String, Request.Form["input_nome"]));

                GridView1.DataBind();
                UpdatePanel2.Update();
                // Rebinding builds a new header row, so the thead marking is set again before
                // DataTables uses it.
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

                // ScriptManager registration also runs after an asynchronous UpdatePanel postback.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);

            }
            else if (Request.Form["input_pais"].Length > 1)
            {
                // Reached only when the name has fewer than two characters, e.g. name "" and code
                // "AB1".
                connection34.SelectCommand = "SELECT TOP 200  IDPRD, CODIGOPRD, UPpER(NOMEFANTASIA) NOMEFANTASIA, CODUNDCONTROLE,\r\nSALDOGERALFISICO,\r\n   CASE WHEN INATIVO='1' THEN 'Inativo' ELSE 'Ativo' END AS STATUS\r\nFROM TPRD(NOLOCK)\r\n                                                WHERE  CODCOLIGADA IN (0,@codcoligada)  AND CODIGOPRD LIKE @codigo ORDER BY NOMEFANTASIA";
                connection34.SelectParameters.Clear();
                connection34.SelectParameters.Add(new Parameter("codcoligada", TypeCode.String, Session["codcoligada"].ToString()));
                connection34.SelectParameters.Add(new Parameter("codigo", TypeCode.String, Request.Form["input_pais"]));

                GridView1.DataBind();
                UpdatePanel2.Update();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);

            }
        }

        protected void connection34_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {

        }
    }
}
