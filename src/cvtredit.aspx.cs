/*
 * Edits the lots inside one box (NUMBOX) of the session company. Page_Load stops the request
 * unless the session is marked autenticated and Security approves the user. listalote fills the
 * lot drop-down with eligible lots. Choosing a lot shows its area, inserepa adds it to the box,
 * and salvalote changes a lot's quantity and M2. After each write, the box's QUANTIDADE and M2 in
 * ZLOTEPRDAUXMAIN are recomputed, and the page redirects to itself.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Security;
using System.Web.Configuration;
using Zaltator.classes;

namespace Zaltator
{
    public partial class cvtredit : System.Web.UI.Page
    {
        /// <summary>
        /// Read from the filialindustria app setting every time the page object is constructed.
        /// </summary>
        private string filial = System.Configuration.ConfigurationManager.AppSettings["filialindustria"].ToString();
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.End stops the request here, so the permission check below runs only for a
            // session marked autenticated.
            if (Session["autenticated"] == null)
            {
                Response.Clear();
                Response.Write("Sessão expirada. Faça novamente o login");
                Response.End();
            }
            Security sec = new Security();

            // The session user is upper-cased before CheckUserPage. A false result ends the
            // response with a permission message.
            if (!sec.CheckUserPage(Session["user"].ToString().ToUpper()))
            {
                Response.Clear();
                Response.Write("Usuário sem permissão para acessar este recurso !");
                Response.End();
            }
        }
        protected void listalote(object sender, EventArgs e)
        {
            string box = Request.Form["numbox"];

            // The placeholder row has IDLOTE 0 and a label starting with two spaces, so it sorts
            // ahead of lot numbers. Real rows are PEÇA or LADR lots with SALDOFISICO2 above 0 that
            // are not already in this box. AREA is length times height rounded to 3 places; for
            // example, 1.25 × 1.333 = 1.66625 gives 1.666.
            dsLotesDisponiveis.SelectCommand = "SELECT 0 IDLOTE, '  Selecione o Lote' NUMLOTE,0 AREA union all SELECT Z.IDLOTE, RGLOTE NUMLOTE , ROUND(COMPRIMENTOLIQUIDO*ALTURALIQUIDA,3) AREA" +
                                                @"
FROM  ZLOTEPRDCOMPL Z(NOLOCK)
   JOIN TLOTEPRDLOC L(NOLOCK) ON Z.IDLOTE=L.IDLOTE AND L.CODCOLIGADA=
Z.CODCOLIGADA AND L.SALDOFISICO2 > 0
  WHERE 
        (   DESCRICAOLOTE LIKE 'PEÇA%' OR
           DESCRICAOLOTE LIKE 'LADR%') AND
 Z.CODCOLIGADA=@codcoligada AND Z.IDLOTE NOT IN (SELECT IDLOTE FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND NUMBOX=@numbox) ORDER BY numlote ";
            dsLotesDisponiveis.SelectParameters.Clear();
            dsLotesDisponiveis.SelectParameters.Add("codcoligada", Convert.ToString(Session["codcoligada"]));
            dsLotesDisponiveis.SelectParameters.Add("numbox", box);
            // Lets the select run even when numbox is missing or empty, since empty strings become
            // null by default. NUMBOX = NULL then matches nothing, so the NOT IN excludes no lot.
            dsLotesDisponiveis.CancelSelectOnNullParameter = false;

            dsLotesDisponiveis.DataBind();
            UpdatePanel9.DataBind();
            UpdatePanel9.Update();

        }
        /// <summary>
        /// Adds the lot chosen in dpLotes to the box named by the id query-string value, then
        /// recomputes the box totals on the same connection. On success, the page redirects to its
        /// own URL; on an exception, the message appears as a toastr warning.
        /// </summary>
        protected void inserepa(object sender, EventArgs e)
        {
            string user = Session["user"].ToString();
            string _box = Request.QueryString["id"];
            string _lote = "0";


            DAO dtp = new DAO();
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            objConnection.Open();

            _lote = dpLotes.SelectedValue;


            SqlCommand cmd = new SqlCommand(@"insert into ZLOTEPRDAUX  (CODCOLIGADA, IDLOTE, QUANTIDADE, NUMBOX, DATAINCLUSAO, DATAUPDATE, USUARIOINC,
                                                      USUARIOUPDATE, PESOLIQUIDO, PESOBRUTO, NUMEROMOV, CODCFO, M2, IDMOV)
                                                    VALUES (@codcoligada,@idlote,@quantidade,@numbox,getdate(),getdate(),@usuario,@usuario,0,0,null,null,@m2,null)", objConnection);
            cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            cmd.Parameters.AddWithValue("@idlote", _lote);
            cmd.Parameters.AddWithValue("@quantidade", qtdund.Text);
            cmd.Parameters.AddWithValue("@numbox", _box ?? "");
            cmd.Parameters.AddWithValue("@usuario", user);
            // A comma decimal is turned into a dot, so 3,75 is sent as 3.75.
            cmd.Parameters.AddWithValue("@m2", m2_lote.Text.Replace(",", "."));

            // Sets the box's QUANTIDADE and M2 to the sums over all of its ZLOTEPRDAUX rows, so it
            // must run after the insert; for example, lots of 2 and 3 units give 5. A box without
            // a ZLOTEPRDAUXMAIN row is left unchanged.
            SqlCommand cmd2 = new SqlCommand(@"UPDATE ZLOTEPRDAUXMAIN  SET  QUANTIDADE=(SELECT SUM(QUANTIDADE) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND NUMBOX=@numbox) , M2=(SELECT SUM(M2) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND NUMBOX = @numbox)  WHERE CODCOLIGADA=@codcoligada AND NUMBOX=@numbox", objConnection);
            cmd2.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            cmd2.Parameters.AddWithValue("@numbox", _box ?? "");

            try
            {
                cmd.ExecuteNonQuery();
                cmd2.ExecuteNonQuery();

                objConnection.Close();

                Page.Response.Redirect(Page.Request.Url.ToString(), true);
            }
            catch (Exception ex)
            {
                objConnection.Close();
                // The message is HTML-encoded and then JavaScript-encoded so that quotes and
                // markup stay inside the toastr string.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(ex.Message)) + "');", true);
            }
        }
        /// <summary>
        /// Saves the edited quantity and M2 for the lot id in TextBox3 within the posted numbox,
        /// then recomputes the box totals and reloads the page. The box comes from the form here,
        /// not from the query string as in inserepa.
        /// </summary>
        protected void salvalote(object sender, EventArgs e)
        {
            string box = Request.Form["numbox"];
            string idlote = this.TextBox3.Text;

            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            objConnection.Open();
            SqlCommand cmd = new SqlCommand(@"UPDATE ZLOTEPRDAUX SET  QUANTIDADE=@quantidade,M2= @m2" +
                                             " WHERE CODCOLIGADA=@codcoligada AND NUMBOX=@numbox AND IDLOTE=@idlote", objConnection);
            // Both numbers have commas replaced by dots before they are sent, for example 2,5
            // becomes 2.5.
            cmd.Parameters.AddWithValue("@quantidade", this.TextBox1.Text.Replace(",", "."));
            cmd.Parameters.AddWithValue("@m2", this.TextBox2.Text.Replace(",", "."));
            cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            cmd.Parameters.AddWithValue("@numbox", box ?? "");
            cmd.Parameters.AddWithValue("@idlote", idlote);
            cmd.ExecuteNonQuery();

            // Runs after the row update so that the new values are included in the box sums.
            SqlCommand cmd2 = new SqlCommand(@"UPDATE ZLOTEPRDAUXMAIN  SET  QUANTIDADE=(SELECT SUM(QUANTIDADE) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND NUMBOX=@numbox) , M2=(SELECT SUM(M2) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND NUMBOX = @numbox)  WHERE CODCOLIGADA=@codcoligada AND NUMBOX=@numbox", objConnection);
            cmd2.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            cmd2.Parameters.AddWithValue("@numbox", box ?? "");
            cmd2.ExecuteNonQuery();
            objConnection.Close();

            // Redirecting to the same URL turns the postback into a fresh GET, so reloading the
            // page does not repeat the update.
            Page.Response.Redirect(Page.Request.Url.ToString(), true);
        }
        /// <summary>
        /// Looks up the chosen lot's area as length times height rounded to 3 places, shows it in
        /// arealote and stores it in arealote2. The quantity and M2 fields are cleared so they are
        /// entered again for the new lot.
        /// </summary>
        protected void dpLotes_SelectedIndexChanged(object sender, EventArgs e)
        {
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            objConnection.Open();
            SqlCommand cmd4 = new SqlCommand(@"SELECT TOP 1 round(COMPRIMENTOLIQUIDO*ALTURALIQUIDA,3)  FROM ZLOTEPRDCOMPL(NOLOCK) WHERE IDLOTE=@idlote AND CODCOLIGADA=@codcoligada", objConnection);
            cmd4.Parameters.AddWithValue("@idlote", this.dpLotes.SelectedValue);
            cmd4.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            // ExecuteScalar gives null when no lot matches and DBNull when the product is null;
            // Convert.ToString turns both into an empty string.
            var area = cmd4.ExecuteScalar();
            objConnection.Close();
            // the placeholder lot (0) has no area
            this.arealote.Text = Convert.ToString(area);
            this.arealote2.Value = Convert.ToString(area);
            this.m2_lote.Text = "";
            this.qtdund.Text = "";
            this.UpdatePanel1.DataBind();
            this.UpdatePanel1.Update();
        }

    }
}
