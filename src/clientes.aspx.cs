/*
 * Searches products in TPRD and shows them in GridView1. On every load, connection34 gets the
 * "stoneconnection" string before any bind. A search matches a substring of the name (input_nome)
 * or else of the code (input_pais). Results are limited to company 0 and the session company and
 * sorted by name. Both searches store their text in the same parameter, codigoprd, through
 * SetSelectParameter.
 */
using System;
using System.Web;
using System.Web.UI; 
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration; 
using System.Web.Configuration;
using System.Web.Profile;
using Zaltator.classes;

namespace Zaltator
{
    public partial class clientes : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            connection34.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;

 

            // Binds once if needed, because HeaderRow is null until the first bind.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader; 
        }

        protected void btnbuscacustomer_Click(object sender, EventArgs e)
        { 

                // Both fields must be posted. When both are empty nothing happens; a single
                // character in a field is treated the same way, because neither branch below
                // accepts it.
                if (Request.Form["input_nome"].Length == 0 && Request.Form["input_pais"].Length == 0)
                {

                    return;
                }

                else if (Request.Form["input_nome"].Length > 1)
                {

                    SetSelectParameter("codigoprd", Request.Form["input_nome"].ToString());
                    // The term is wrapped in % on both sides, so "GRAN" matches any name that
                    // contains GRAN. Company 0 adds shared products to those of the session
                    // company.
                    connection34.SelectCommand = "SELECT  IDPRD, CODIGOPRD, NOMEFANTASIA, CODUNDCONTROLE,SALDOGERALFISICO FROM TPRD(NOLOCK)\r\n                                                WHERE NOMEFANTASIA  LIKE '%' + @codigoprd + '%'  AND CODCOLIGADA IN (0," + Session["codcoligada"].ToString() + ")  ORDER BY NOMEfantasia"; 

                    GridView1.DataBind();

                } else if (Request.Form["input_pais"].Length > 1)
                {

                    SetSelectParameter("codigoprd", Request.Form["input_pais"].ToString());
                    // Same query shape as the name search, but matching against CODIGOPRD.
                    connection34.SelectCommand = "SELECT  IDPRD, CODIGOPRD, NOMEFANTASIA, CODUNDCONTROLE,SALDOGERALFISICO FROM TPRD(NOLOCK)\r\n                                                WHERE CODIGOPRD  LIKE '%' + @codigoprd + '%'  AND CODCOLIGADA IN (0," + Session["codcoligada"].ToString() + ")  ORDER BY NOMEfantasia"; 

                    GridView1.DataBind();
                }


        }


        /// <summary>
        /// Creates the named parameter on first use and afterwards only updates its value, so both
        /// searches share codigoprd.
        /// </summary>
        private void SetSelectParameter(string name, string value)
        {
            Parameter parameter = connection34.SelectParameters[name];
            if (parameter == null)
            {
                connection34.SelectParameters.Add(name, value);
            }
            else
            {
                parameter.DefaultValue = value;
            }
        }

    }
}
