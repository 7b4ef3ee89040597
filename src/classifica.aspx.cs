/*
 * Lists classification codes in GridView1 and filters them with posted form fields. A search
 * matches the exact code from input_pedido, or else a description prefix from input_data. limpa
 * restores the unfiltered query. SetSelectParameter adds a named parameter to dsCarga or updates
 * it, so repeated searches never add it twice.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

using Zaltator.classes;

namespace Zaltator
{
    public partial class classifica : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {



            // Binds once when needed, because HeaderRow is null before the first bind.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader; 
        }


        protected void btnBusca_Click(object sender, EventArgs e)
        {
             
                 // Both form fields must be posted. An entry of one character counts as empty, and
                 // the code field wins when both are filled.
                 if (Request.Form["input_pedido"].Length > 1)
                 {

                     SetSelectParameter("codigo", Request.Form["input_pedido"]);
                     dsCarga.SelectCommand = "SELECT CODCLASSIFICACAO CODIGO,  DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=@codigo";
                     dsCarga.DataBind();

                    GridView1.DataBind();
                    GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

                 } else if (Request.Form["input_data"].Length > 1)
                 {

                     SetSelectParameter("descricao", Request.Form["input_data"]);
                     // Prefix match: "MAR" finds every description that starts with MAR.
                     dsCarga.SelectCommand = "SELECT CODCLASSIFICACAO CODIGO,  DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE DESCRICAO LIKE @descricao + '%'";
                     dsCarga.DataBind();

                     GridView1.DataBind();
                     GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                 }

        }



        /// <summary>
        /// Returns to the full list. Parameters added by earlier searches stay in the collection,
        /// but this query does not use them.
        /// </summary>
        protected void limpa(object sender, EventArgs e)
        {
            dsCarga.SelectCommand = "SELECT CODCLASSIFICACAO CODIGO,  DESCRICAO FROM ZCLASSIFICACAO(NOLOCK)";
            dsCarga.DataBind();
            
            GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }


        /// <summary>
        /// For a plain Parameter, DefaultValue is the value the data source sends, so updating it
        /// changes the next query.
        /// </summary>
        private void SetSelectParameter(string name, string value)
        {
            Parameter parameter = dsCarga.SelectParameters[name];
            if (parameter == null)
            {
                dsCarga.SelectParameters.Add(name, value);
            }
            else
            {
                parameter.DefaultValue = value;
            }
        }

    }
}
