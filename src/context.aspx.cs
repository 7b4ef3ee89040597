/*
 * Page whose only behaviour is rebinding the dsFiliais data source when the codcoligada selection
 * changes, so the filial list follows the chosen company.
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
    public partial class context : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void codcoligada_SelectedIndexChanged(object sender, EventArgs e)
        {
            dsFiliais.SelectCommand = "SELECT CODFILIAL, CAST(CODFILIAL AS VARCHAR)+' - '+NOME NOME FROM GFILIAL(NOLOCK)" +
                                        "WHERE CODCOLIGADA = @codcoligada ORDER BY CODFILIAL";
            // Clearing first leaves exactly one @codcoligada parameter, even after repeated
            // selection changes.
            dsFiliais.SelectParameters.Clear();
            dsFiliais.SelectParameters.Add("codcoligada", codcoligada.SelectedValue);
            dsFiliais.DataBind();
        }
        
    }
}
