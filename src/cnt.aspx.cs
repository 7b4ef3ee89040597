/*
 * Lists up to 50 exchange contracts of the session company, newest closing date first. Only
 * visitors with an "autenticated" session entry get in. The search builds the SQL from a fixed
 * base, adds an AND clause for each filter longer than one character, and sets those filters
 * through SetSelectParameter.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Zaltator.classes;
using System.Net.Security;

namespace Zaltator
{
    public partial class cnt : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // Any visitor whose session has no "autenticated" entry is sent to the login page
            // before anything is bound.
            if (Session["autenticated"] == null)
            {
                Response.Redirect("~/login.aspx");
                return;
            }


            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }


        protected void btnBusca_Click(object sender, EventArgs e)
        {

            // "1=1" lets every filter be appended with AND, whichever filters apply.
            String cmdf = "SELECT TOP 50 * FROM ZCNTCAMBIO(NOLOCK) WHERE 1=1 ";

                // A value needs at least two characters to filter; both form fields must be
                // posted.
                if (Request.Form["input_pedido"].Length > 1)
                {
                    cmdf = cmdf + " AND NUMERO = @numero ";
                    SetSelectParameter("numero", Request.Form["input_pedido"]);
                    }

                if (Request.Form["tipocontrato"].Length > 1)
                {
                    cmdf = cmdf + " AND TIPOCNT= @tipocnt ";
                    SetSelectParameter("tipocnt", Request.Form["tipocontrato"]);
                }

            // Show and hide are both registered in this response and run in registration order at
            // startup, so the modal ends up hidden.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "showe", "$('.modal2').show();", true);

            // Company and ORDER BY are appended last, so ORDER BY stays at the end of the text
            // after any filters.
            dsCarga.SelectCommand = cmdf +  " AND CODCOLIGADA=" + Session["codcoligada"] + " ORDER BY DATAFECHAMENTO DESC";
            dsCarga.DataBind();
            GridView1.DataBind();

            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "hidee", "$('.modal2').hide();", true);

        }


        /// <summary>
        /// Adds the parameter the first time and afterwards only changes its value, so repeated
        /// searches do not duplicate it.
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
