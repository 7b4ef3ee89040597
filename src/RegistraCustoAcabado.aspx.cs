/*
 * Recalculates the raw material cost of production orders finished in a chosen month, then
 * re-saves the stock movements those orders consumed. gerark reads every material line of orders
 * with status 5 finished in that month. It prices each line from the latest balance cost up to the
 * month's last day and writes that cost back to the line. It then calls recalcentradas, which
 * finds the negative-quantity movements of the same orders and reads and saves each one through
 * the data server web service. Both steps emit client scripts that drive two progress bars and end
 * with one toastr message.
 */
using Sofint.Lib;
using Zaltator.wstotvs;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Net;

namespace Zaltator
{
    public partial class regcusto : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Sets the period to the current year and month only on the first request, so a
            // postback keeps what the user picked.
            if (!this.IsPostBack)
            {
                ano.SelectedValue = DateTime.Today.Year.ToString();
                mes.SelectedValue = DateTime.Today.Month.ToString();
            }
        }

        /// <summary>
        /// Runs on the generate postback. The session must hold codcoligada, user and
        /// codlocindustria, and the first two are read with ToString, which throws when they are
        /// missing.
        /// </summary>
        protected void gerark(object sender, EventArgs e)
        {
            SofintData obj=new SofintData();
            // SofintContext is filled before obj runs any query. This connection string gets an
            // OLE DB provider prefix, while the SqlConnection in recalcentradas uses the same
            // setting without it.
            Sofint.Lib.SofintContext.codcoligada = Session["codcoligada"].ToString();
            Sofint.Lib.SofintContext.codusuario = Session["user"].ToString();
            Sofint.Lib.SofintContext.conexao = "Provider=SQLOLEDB;" + System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
            // Each material line gets CUSTO, the CUSTOMEDMOV of the newest TRELSLD row with SALDO
            // 2 for that product at the session's industry location, dated on or before the period
            // end, or 0 when there is none. The arguments follow the placeholders in order of
            // appearance: Z is branch 1; Y is the period end as yyyyMMdd with the month's last
            // day, so a non-leap February ends in 0228; A is the month, B the year and C the
            // coligada.
            DataTable dt = obj.QuerySelect("KORDEM", @"SELECT MP.IDATVORDEMMATERIAPRIMA, MP.IDPRODUTO,  " +
                "coalesce((SELECT TOP 1 CUSTOMEDMOV FROM TRELSLD(NOLOCK) WHERE SALDO=2 AND " +
                " IDPRD=MP.IDPRODUTO AND CODLOC='" + Session["codlocindustria"] + @"' AND CODFILIAL=:Z AND CODCOLIGADA=MP.CODCOLIGADA " +
                " AND DATAMOVIMENTO<=:Y ORDER BY DATAMOVIMENTO DESC),0) CUSTO, " +
                @" OP.CODORDEM FROM KORDEM OP(NOLOCK), KATVORDEMMP MP WHERE OP.CODORDEM=MP.CODORDEM " +
                @" AND MP.CODCOLIGADA=OP.CODCOLIGADA AND " +
                @" MONTH(OP.DTHRFINALEFET)=:A AND YEAR(OP.DTHRFINALEFET)=:B AND OP.STATUS=5 AND OP.CODCOLIGADA=:C ",
                "1", (ano.SelectedValue + mes.SelectedValue.PadLeft(2,'0')+ System.DateTime.DaysInMonth(Convert.ToInt32(ano.SelectedValue), Convert.ToInt32(mes.SelectedValue)).ToString().PadLeft(2, '0')), mes.SelectedValue, ano.SelectedValue, Session["codcoligada"].ToString());

            int totalrows = dt.Rows.Count;
            // With no material lines there is nothing to price, but the movements are still
            // re-saved.
            if (totalrows == 0)
            {
                recalcentradas();
                
            }
            else
            {
                // Shows both progress bar containers. Scripts registered this way run on the
                // client only after the whole postback has returned, so the bar steps play out
                // after the server loop ends.
                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "showbarra", "$('#divbarra').show();$('#divbarra2').show();", true);

                // quebra is the percentage step per row. Below 100 rows it is 100 divided by the
                // count in integer arithmetic: 40 rows give 2, so the bar goes 2, 4, up to 80, and
                // the final script fills the rest.
                Decimal quebra = Math.Floor(Convert.ToDecimal(totalrows / 100));
                if (totalrows < 100)
                {
                    quebra = Math.Floor(Convert.ToDecimal(100 / totalrows));
                }
                Int32 quebra2=Convert.ToInt32(quebra);
                foreach (DataRow r in dt.Rows)
                {
                    // Writes the priced cost into the material line. The comma becomes a dot, so a
                    // culture-formatted decimal such as 12,5 reaches SQL as 12.5.
                    obj.queryexec("UPDATE KATVORDEMMP SET CUSTOMP=:A WHERE CODORDEM=:B AND IDATVORDEMMATERIAPRIMA=:C AND CODCOLIGADA=:D",
                                 r["custo"].ToString().Replace(",", "."), r["CODORDEM"], r["IDATVORDEMMATERIAPRIMA"], Session["codcoligada"].ToString());
                    // The key carries the current percentage so each step registers as its own
                    // script; a second registration with the same key and type would be ignored.
                    ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "a" + quebra2.ToString() ?? "", " $('#barra1').css('width','" + quebra2.ToString() + "%');", true);
                    quebra2 += Convert.ToInt32(quebra);

                }
                // Always ends the bar at 100% and stops its animation, whatever the steps added up
                // to.
                ScriptManager.RegisterStartupScript(Page,
                                    typeof(System.Web.UI.Page),
                                    "finalizabarra",
                                    " $('#barra1').css('width','100%').removeClass('progress-bar-animated');",
                                    true);
                // Movements are re-saved only after every cost update above has run.
                recalcentradas();

                
            }
        }
        /// <summary>
        /// Re-saves through the data server every stock movement with negative quantity that
        /// belongs to orders finished in the selected period. Error texts are collected in
        /// msgs_erros_processo and reported in one toast at the end.
        /// </summary>
        private void recalcentradas() {
            decimal vl_custo;
            vl_custo = default(decimal);
            string msgs_erros_processo = "";
            SqlConnection myConnection2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            myConnection2.Open();
            // DISTINCT keeps each movement once even when several of its lines match.
            SqlCommand myCommand2 = new SqlCommand("SELECT DISTINCT(IDMOV) IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM IN (select CODORDEM FROM KORDEM OP(NOLOCK) WHERE CODCOLIGADA=@codcoligada  AND MONTH(OP.DTHRFINALEFET)=@mes AND YEAR(OP.DTHRFINALEFET)=@ano AND OP.STATUS=5) AND QTDE<0 and codcoligada=@codcoligada", myConnection2);
            myCommand2.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());
            myCommand2.Parameters.AddWithValue("@mes", mes.SelectedValue);
            myCommand2.Parameters.AddWithValue("@ano", ano.SelectedValue);

            SqlDataReader sqlr2 = myCommand2.ExecuteReader();
            DataTable dt_idmov = new DataTable();
            dt_idmov.Load(sqlr2);
            // The connection closes once the reader is fully loaded into dt_idmov, before any web
            // service call.
            myConnection2.Close();
            // With no movements, hides the bars, warns that nothing was updated and skips the web
            // service entirely.
            if (dt_idmov.Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "hidebarra", "$('#divbarra').hide();$('#divbarra2').hide();", true);
                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "msgs_erros_processo", "toastr.warning('Não foram Encontrados Movimentos de Entrada para o período selecionado.<br>Nenhum item foi atualizado.').css('top','90px').css('width','700px')", true);
                return;
            }
            else
            {


                // The data server client targets the configured base URL plus the IwsDataServer
                // path and authenticates with the user and password from app settings.
                Zaltator.wstotvs.RM_IwsDataServer client = new Zaltator.wstotvs.RM_IwsDataServer();
                client.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                client.PreAuthenticate = true;
                client.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
                string DataXML = "";
                // Same step rule as in gerark, here for the second bar.
                Decimal quebra = Math.Floor(Convert.ToDecimal(dt_idmov.Rows.Count / 100));
                if (dt_idmov.Rows.Count < 100)
                {
                    quebra = Math.Floor(Convert.ToDecimal(100 / dt_idmov.Rows.Count));
                }
                Int32 quebra2 = Convert.ToInt32(quebra);
                foreach (DataRow r in dt_idmov.Rows)
                {
                    try
                    {
                        // The record key is coligada and IDMOV joined by a semicolon; the context
                        // names the coligada, system T and the session user. On failure the bar
                        // still advances and the message is appended, and the loop moves to the
                        // next movement without saving.
                        DataXML = client.ReadRecord("MovMovimentoTBCData", Session["codcoligada"].ToString() + ";" + r["idmov"], "CODCOLIGADA =" + Session["codcoligada"].ToString() + ";" +
                                                        "CODSISTEMA=T;" + "CODUSUARIO=" + Session["user"].ToString());
                    }
                    catch (Exception ex) {
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page,
                                    typeof(System.Web.UI.Page),
                                    "b" + quebra2.ToString() ?? "",
                                    " $('#barra2').css('width','" + quebra2.ToString() + "%');",
                                    true);
                        quebra2 += Convert.ToInt32(quebra);
                        msgs_erros_processo += ex.Message.TrimEnd();
                        continue;
                    }

                    string resultado = "";
                    try
                    {
                        // Writes back, under the same context, the XML that was just read,
                        // unchanged.
                        resultado = client.SaveRecord("MovMovimentoTBCData", DataXML, "CODCOLIGADA=" + Session["codcoligada"].ToString() + ";CODSISTEMA=T;" +
                                                        "CODUSUARIO=" + Session["user"].ToString());

                    }
                    catch (Exception ex) {
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page,
                                           typeof(System.Web.UI.Page),
                                            "b" + quebra2.ToString() ?? "",
                                           " $('#barra2').css('width','" + quebra2.ToString() + "%');",
                                           true);
                        quebra2 += Convert.ToInt32(quebra);
                        msgs_erros_processo += ex.Message.TrimEnd();
                        continue;
                    }


                    // A result longer than 14 characters is treated as an error: only the text
                    // before the first === is kept and appended. Shorter results count as success,
                    // and both branches advance the bar one step.
                    if (resultado.Length > 14)
                    {
                        resultado = resultado.Substring(0, resultado.IndexOf("==="));
                        msgs_erros_processo += resultado;
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page,
                                            typeof(System.Web.UI.Page),
                                            "b" + quebra2.ToString() ?? "",
                                            " $('#barra2').css('width','" + quebra2.ToString() + "%');",
                                            true);
                        quebra2 += Convert.ToInt32(quebra);
                    }
                    else {
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page,
                                            typeof(System.Web.UI.Page),
                                            "b" + quebra2.ToString() ?? "",
                                            " $('#barra2').css('width','" + quebra2.ToString() + "%');",
                                            true);
                        quebra2 += Convert.ToInt32(quebra);
                    }

                }

                // Messages are joined without separators. More than 3 characters of them shows a
                // warning toast, JavaScript-encoded so quotes in the text keep the script intact;
                // otherwise an info toast reports that the process finished.
                if (msgs_erros_processo.Length > 3)
                {
                    ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "msgs_erros_processo", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(msgs_erros_processo) + "').css('top','90px').css('width','600px')", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "msgs_erros_processo", "toastr.info('Processo finalizado !')", true);
                }

            }
        }
    }
}
