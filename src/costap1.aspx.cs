/*
 * Builds a monthly cost report and stores the results of cost formulas. On the first request,
 * Page_Load sets the year to the current one and assigns the guid field. gerark rebinds three data
 * sources for the chosen year, month and template and the session company, and refreshes each
 * grid's update panel while a modal is shown. setcusto runs the SQL sentences stored for the
 * template, with company, year and month put into them, and writes each result to ZZALTATOR101C
 * tagged with guid.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Globalization;
using System.Web.Security;
using System.Web.Configuration;

using Sofint.Lib;


namespace Zaltator
{
    public partial class costap1 : System.Web.UI.Page
    {
        /// <summary>
        /// Tag that setcusto writes on each ZZALTATOR101C row and uses to delete earlier rows; it
        /// is assigned only in the first-request branch of Page_Load.
        /// </summary>
        private string guid = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The guard lets a postback keep the year the user picked.
            if (!IsPostBack)
            {
                ano.SelectedValue = DateTime.Today.Year.ToString();
                guid = Guid.NewGuid().ToString();
            }
        }
        protected void gerark(object sender, EventArgs e)
        {
            // The modal shown here is hidden by the script registered at the end of this handler.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "showe", "$('.modal2').show();", true);

            dsBlocos.SelectCommand = "select SUM(QTDCHAPAS) QTDCHAPAS ,MATERIAL ,SUM(M2)M2,COUNT(UNIDADES) UNIDADES, SUM(M3)M3 from VWCUSTOSERRARIA002 where ano=@ano AND MES=@mes AND CODCOLIGADA=@codcoligada GROUP BY MATERIAL ORDER BY MATERIAL";
            dsBlocos.SelectParameters.Clear();
            dsBlocos.SelectParameters.Add("ano", ano.SelectedValue);
            dsBlocos.SelectParameters.Add("mes", mes.SelectedValue);
            dsBlocos.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());

            // Lists the template's components plus one total row. ORDER BY VALOR puts the total
            // last when no value is negative; for example, 10 and 30 are followed by TOTAL 40.
            dscomponentes.SelectCommand = "SELECT 99 mes, UPPER(DESCRICAO) DESCRICAO,  VALOR FROM ZZALTATOR101B(NOLOCK) WHERE CODIGOTABELA=@codigotabela UNION ALL SELECT '' MES, 'TOTAL *****' DESCRICAO, SUM(VALOR) FROM ZZALTATOR101B(NOLOCK) WHERE CODIGOTABELA=@codigotabela  ORDER BY VALOR";
            dscomponentes.SelectParameters.Clear();
            dscomponentes.SelectParameters.Add("codigotabela", dpTemplate.SelectedValue);

            // CUSTOM2 is the template total divided by the month's summed M2; for example, 1200
            // over 400 gives 3. When no rows match, SUM(M2) is null, so CUSTOM2 is null too.
            dsTotal.SelectCommand = "SELECT COUNT(UNIDADES) QTDBLOCOS," +
                                    "SUM(qtdchapas) totalchapas," +
                                    " sum(m3) totalm3, " +
                                    " SUM(M2) M2, " +
                                    " (SELECT SUM(VALOR) FROM ZZALTATOR101B(NOLOCK) WHERE CODIGOTABELA=@codigotabela) CUSTO, " +
                                    " (SELECT SUM(VALOR) FROM ZZALTATOR101B(NOLOCK) WHERE CODIGOTABELA=@codigotabela)/SUM(M2) CUSTOM2" +
                                    " FROM VWCUSTOSERRARIA002 where CODCOLIGADA=@codcoligada AND ANO=@ano AND MES=@mes";
            dsTotal.SelectParameters.Clear();
            dsTotal.SelectParameters.Add("codigotabela", dpTemplate.SelectedValue);
            dsTotal.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
            dsTotal.SelectParameters.Add("ano", ano.SelectedValue);
            dsTotal.SelectParameters.Add("mes", mes.SelectedValue);

            // Each source is bound before its grid, and each panel is refreshed explicitly so the
            // partial postback carries the new grid.
            dsBlocos.DataBind();
            GridView1.DataBind();
            UpdatePanel1.Update();

            dscomponentes.DataBind();
            GridView2.DataBind();
            UpdatePanel2.Update();

            

            dsTotal.DataBind();
            GridView3.DataBind();
            UpdatePanel3.Update();


            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "close_", "$('.modal2').hide();", true);
        }

        /// <summary>
        /// Clears the guid's earlier rows, then evaluates each stored sentence of the template in
        /// turn and inserts its scalar result. The first failing sentence stops the loop with an
        /// error toast, and rows already inserted remain.
        /// </summary>
        protected void setcusto()
        {
            SofintData dados = new SofintData();
            // The static SofintContext gets the session company and user and an OLE DB form of
            // stoneconnection before any dados call.
            SofintContext.codcoligada = Session["codcoligada"].ToString();
            SofintContext.codusuario = Session["user"].ToString();
            SofintContext.conexao = "Provider=SQLOLEDB;" + System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;

            dados.queryexec("DELETE FROM ZZALTATOR101C WHERE guid='"+ guid + "'");

            DataTable tabela = new DataTable("tabela");
            using (SqlDataAdapter da = new SqlDataAdapter("select item, sentenca , descricao from ZZALTATOR101B(nolock) where codigotabela=@codigotabela", System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString))
            {
                da.SelectCommand.Parameters.AddWithValue("@codigotabela", dpTemplate.SelectedValue);
                da.Fill(tabela);
            }
            // When the template has no rows, only the delete has run.
            if (tabela.Rows.Count == 0) return;
            string  valor="0";
            foreach(DataRow row in tabela.Rows)
            {
                var sentenca = row["sentenca"].ToString();
                try
                {
                    // Only strings that Numerico has checked as digits replace @CODCOLIGADA, @ANO
                    // and @MES in the sentence text. A failed check throws FormatException and
                    // ends in the toast below.
                    valor = dados.queryvalue("0", sentenca.Replace("@CODCOLIGADA", Numerico(Session["codcoligada"].ToString())).Replace("@ANO", Numerico(this.ano.SelectedValue)).Replace("@MES", Numerico(this.mes.SelectedValue))).ToString();
                }
                catch (Exception ex)
                {
                    // Single quotes are removed so the message cannot close the JavaScript string
                    // early.
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "erro3", "toastr.error('" + ex.Message.TrimEnd().Replace("'", "") + "').css('width','800');", true);
                    return;
                }
                // The positional markers take null, descricao, valor and guid in that order. A
                // comma decimal such as 12,5 is stored as 12.5.
                dados.queryexec("INSERT INTO ZZALTATOR101C VALUES(:a, getdate(),:b,:c,:d)", null, row["descricao"], valor.ToString().Replace(",", "."), guid);
            }

        }

        /// <summary>
        /// Returns the input unchanged only if it parses as an int under NumberStyles.None, which
        /// accepts digits alone. For example, 07 passes, while -1, a value with a space, 1.5 or a
        /// number beyond int range throws.
        /// </summary>
        private static string Numerico(string valor)
        {
            int n;
            if (!int.TryParse(valor, NumberStyles.None, CultureInfo.InvariantCulture, out n))
                throw new FormatException("Valor numérico inválido.");
            return valor;
        }

        protected void GridView2_Sorted(object sender, EventArgs e)
        {

        }
    }
}
