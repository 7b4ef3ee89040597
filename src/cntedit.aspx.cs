/*
 * Inserts and edits exchange contracts through FormView1 and dsConfig, for users cleared by
 * Security.CheckUserPage. An id of -1 opens insert mode; any other id opens edit mode. An insert
 * first checks the required fields. An ACC contract must also get a financial entry from
 * UtilsWS.GeraLctoFinanc before it is saved. The new contract then takes a key from dao.NewKey,
 * kept in idcnt, and the page reloads with that id once the insert finishes.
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
    public partial class cntedit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Security security = new Security();
            // Convert.ToString turns a missing user into an empty string, so the check runs
            // without throwing.
            if (!security.CheckUserPage(Convert.ToString(Session["user"]).ToUpper()))
            {
                Response.Clear();
                Response.Write("Usuário sem permissão para acessar este recurso !");
                Response.End();
                return;
            }

                // Only the exact text "-1" means a new contract; any other value, a missing one
                // included, opens edit mode.
                if (Request.QueryString["id"] == "-1")
                {
                    FormView1.ChangeMode(FormViewMode.Insert);

                }
                else
                {
                    FormView1.ChangeMode(FormViewMode.Edit);

                }

        }

        protected void FormView1_ItemUpdating(object sender, FormViewUpdateEventArgs e)
        {



        }

        protected void FormView1_ItemInserting(object sender, FormViewInsertEventArgs e)
        {

            DropDownList TIPOCNT = (DropDownList)FormView1.FindControl("TIPOCNT");
            TextBox numero = (TextBox)FormView1.FindControl("numero");
            TextBox descricao = (TextBox)FormView1.FindControl("descricao");
            TextBox datafechamento = (TextBox)FormView1.FindControl("datafechamento");
            TextBox datavencimento = (TextBox)FormView1.FindControl("datavencimento");
            DropDownList CODCXA = (DropDownList)FormView1.FindControl("CODCXA");
            DropDownList CODMOEDA = (DropDownList)FormView1.FindControl("CODMOEDA");
            DropDownList CODFILIAL = (DropDownList)FormView1.FindControl("CODFILIAL");
            TextBox valor = (TextBox)FormView1.FindControl("valor");

            // Built before validation, so the financial entry's description carries the contract
            // number and description.
            string descricaolcto = "Lcto Receber Ref Contrato Nº " + numero.Text + " " + descricao.Text;

            // Any empty required field cancels the insert. Value, cash account and branch are not
            // checked here.
            if (TIPOCNT.SelectedValue == "" || numero.Text == "" || descricao.Text == "" || datafechamento.Text == "" || datavencimento.Text == "" || CODMOEDA.SelectedValue == "")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "adf", "toastr.warning('Preencha os campos do contrato !');", true);
                e.Cancel = true;
                return;
            }

            //cria lcto se for ACC
       
            if (TIPOCNT.Text.IndexOf("ACC") >= 0){

                // Any type whose value contains "ACC" gets the entry; Text on a DropDownList gives
                // its selected value.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "32423432", "$('.modal2').show();", true);
                // An empty value is sent as 0. Otherwise the text is parsed as a decimal with the
                // server culture.
                object resp = UtilsWS.GeraLctoFinanc(valor.Text == "" ? 0 : Convert.ToDecimal(valor.Text), datafechamento.Text, CODCXA.SelectedValue, datavencimento.Text, descricaolcto, CODMOEDA.SelectedValue, numero.Text, "1", CODFILIAL.SelectedValue, "", "", "", Session["codcoligada"].ToString(),Session["user"].ToString(),"","",true);
                // Only the exact text "true" counts as success. Any other answer cancels the
                // insert, so no contract is saved without its entry.
                if (resp.ToString() != "true")
                {
                    // Line breaks are removed and the text is encoded so it can sit inside the
                    // JavaScript string.
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "adfr", "alert('Não foi possível incluir o contrato: " + HttpUtility.JavaScriptStringEncode(resp.ToString().Replace("\n", ""))   + "');", true);
                    e.Cancel = true;
                    return;
                }

            }

            //pega id
            classes.DAO dao = new classes.DAO();
            // The key is set as the insert's default value, so dsConfig saves the contract under
            // it.
            dsConfig.InsertParameters["IDCNTCAMBIO"].DefaultValue = dao.NewKey("IDCNTCAMBIO", Session["codcoligada"].ToString(), "F").ToString();
            idcnt = dsConfig.InsertParameters["IDCNTCAMBIO"].DefaultValue;
        }

        protected void FormView1_ItemInserted(object sender, FormViewInsertedEventArgs e)
        {
            // Every "-1" in the URL is replaced: "cntedit.aspx?id=-1" with idcnt 57 becomes
            // "cntedit.aspx?id=57", which reopens in edit mode.
            Response.Redirect(Request.Url.ToString().Replace("-1", idcnt));

        }


        /// <summary>
        /// Set in ItemInserting and read in ItemInserted during the same postback, which fires them
        /// in that order on one page instance.
        /// </summary>
        string idcnt = "";


    }
}
