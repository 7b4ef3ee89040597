/*
 * Searches active FCFO records whose PAIS does not contain BRASIL, filtered by one of three posted
 * form fields. On every request, Page_Load points connection34 at the stoneconnection string and
 * makes the grid render a header section. The search button replaces the select command and its
 * single filtro parameter, then rebinds the grid and refreshes UpdatePanel2.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Zaltator
{
    public partial class customers : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            connection34.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
            // Binds once if no header row exists yet, so the next line has a header row to mark as
            // thead.
            if (this.GridView1.HeaderRow == null) this.GridView1.DataBind();
            this.GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        protected void btnbuscacustomer_Click(object sender, EventArgs e)
        {
            // aqui define os filtros de acordo com os valores digitados

            if(Request.Form["input_nome"].Length == 0 &&
                Request.Form["input_pais"].Length == 0 &&
                Request.Form["input_cidade"].Length == 0)
            {
                // All three fields empty means no search and no rebind.
                return;
            }

            // Only one filter applies, checked in the order name, country, city, and a field needs
            // at least two characters. For example, name A with city Rio skips the name and
            // searches the city.
            if (Request.Form["input_nome"].Length > 1)
            {
                // Concatenating '%' + @filtro + '%' in SQL keeps the typed text as a parameter
                // while matching it anywhere in NOME.
                connection34.SelectCommand = @"SELECT CODCFO, NOME, TELEFONE, EMAIL, RUA,NUMERO, CEP, CIDADE, PAIS
                                               FROM FCFO(NOLOCK)
                                                WHERE PAIS NOT LIKE '%BRASIL%' AND ATIVO=1 AND NOME LIKE '%' + @filtro + '%' ORDER BY NOME";
                connection34.SelectParameters.Clear();
                connection34.SelectParameters.Add("filtro", Request.Form["input_nome"]);
                GridView1.DataBind();
                UpdatePanel2.Update();
            }
            else if (Request.Form["input_pais"].Length > 1)
            {
                connection34.SelectCommand = @"SELECT CODCFO, NOME, TELEFONE, EMAIL, RUA,NUMERO, CEP, CIDADE, PAIS
                                               FROM FCFO(NOLOCK)
                                                WHERE PAIS NOT LIKE '%BRASIL%' AND ATIVO=1 AND pais LIKE '%' + @filtro + '%' ORDER BY NOME"; 
                connection34.SelectParameters.Clear();
                connection34.SelectParameters.Add("filtro", Request.Form["input_pais"]);
                GridView1.DataBind();
                UpdatePanel2.Update();
            }
            else if (Request.Form["input_cidade"].Length > 1)
            {
                connection34.SelectCommand = @"SELECT CODCFO, NOME, TELEFONE, EMAIL, RUA,NUMERO, CEP, CIDADE, PAIS
                                               FROM FCFO(NOLOCK)
                                                WHERE PAIS NOT LIKE '%BRASIL%' AND ATIVO=1 AND CIDADE LIKE '%' + @filtro + '%' ORDER BY NOME";
                connection34.SelectParameters.Clear();
                connection34.SelectParameters.Add("filtro", Request.Form["input_cidade"]);
                GridView1.DataBind();
                UpdatePanel2.Update();
            }
        }

        

    }
}
