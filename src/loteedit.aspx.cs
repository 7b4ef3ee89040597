/*
 * Shows the movements linked to one lot, whose id comes from the idlote query value. Page_Load
 * first writes the colig and idlote query values and the session user into client-side JavaScript
 * variables. It then asks Security.CheckUserPage about the upper-cased user name and ends the
 * response with a refusal message when permission is denied. buscamov reloads dsMov with the
 * movements tied to the lot and refreshes only UpdatePanelMov.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Zaltator.classes;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class loteedit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // JavaScriptStringEncode escapes quotes and backslashes, so each value stays inside
            // its single-quoted script literal. The script's codcoligada variable comes from the
            // colig query value, not from the session.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "var codcoligada='" + HttpUtility.JavaScriptStringEncode(Request.QueryString["colig"]) + "';  var chave = '" + HttpUtility.JavaScriptStringEncode(Request.QueryString["idlote"]) + "'; var geraluser = '" + HttpUtility.JavaScriptStringEncode(Session["user"].ToString()) + "'", true);
            Security security = new Security();
            if (!security.CheckUserPage(Session["user"].ToString().ToUpper()))
            {
                Response.Clear();
                Response.Write("Usuário sem permissão para acessar este recurso !");
                // Response.End stops the request here, so no event handler such as buscamov runs
                // for a user without permission.
                Response.End();
            }
        }

        protected void buscamov(object sender, EventArgs e)
        {
            string idlote = Request.QueryString["idlote"];
            // Selects TMOV rows whose IDMOV appears in TITMLOTEPRD for the lot, newest IDMOV
            // first. Each row gets the counterpart's NOME from FCFO, matched on TMOV's own CODCFO
            // and CODCOLCFO.
            dsMov.SelectCommand = "SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV,USUARIOCRIACAO,STATUS,CODFILIAL,\r\n                                           (SELECT TOP 1 NOME FROM FCFO(NOLOCK) WHERE CODCFO=TMOV.CODCFO AND CODCOLIGADA=TMOV.CODCOLCFO) NOME\r\n                                               FROM TMOV(NOLOCK) WHERE CODCOLIGADA = " + Session["codcoligada"].ToString() + " AND IDMOV IN(SELECT IDMOV FROM TITMLOTEPRD(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND IDLOTE = @idlote)  ORDER BY IDMOV DESC";
            dsMov.SelectParameters.Clear();
            dsMov.SelectParameters.Add("idlote", idlote);
            dsMov.DataBind();
            tablemov.DataBind();
            UpdatePanelMov.DataBind();
            // Update sends back only this panel's markup during the partial postback.
            UpdatePanelMov.Update();
        }
    }
}
