/*
 * Builds a pipe-delimited text file of K records for a date range and opens it in a new browser
 * window. gerark fills SofintContext from the session, then runs three queries through
 * SofintData.QuerySelect and appends one line per returned row. K200 lines come from the latest
 * balance row per product up to the final date, K230 lines from orders run inside the range, and
 * K235 lines from the VWSMARTBLOCOK235 view. A closing K990 line carries the line count. The text
 * is written under the application's Logs folder in one file per user, and each run replaces that
 * user's previous file.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Sofint.Lib;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

namespace Zaltator
{
    public partial class blk : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            
           
        }
        #region eventos

        protected void gerark(object sender, EventArgs e)
        {

            SofintData dt = new SofintData();

            SofintContext.codcoligada = Session["codcoligada"].ToString();

            SofintContext.codusuario = Session["user"].ToString();

            // An OLE DB provider prefix is added in front of the configured SQL connection string,
            // so conexao uses a different format from the plain string that SqlConnection receives
            // on other pages.
            SofintContext.conexao = "Provider=SQLOLEDB;" + ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;


            // If either date is blank, only a warning toast is shown and no query or file is
            // produced.
            if (dtfinal.Text == "" || dtinicial.Text == "")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "t", "toastr.warning('Informe as Datas !');", true);
               
            }else
            {

                // l counts the lines reported in K990. It starts at 3 for K001, K100 and K990
                // itself and grows by one per detail line. For example, 2 K200 rows, 1 K230 row
                // and no K235 rows give K990|6|.
                int l = 3;

                string txt = "";

                try
                {
                    txt += "|K001|" +0+ "|\r\n";

                    // K100 and K200 use the typed date text with only the slashes removed. K230
                    // and K235 reformat parsed dates as ddMMyyyy.
                    txt += "|K100|" + dtinicial.Text.ToString().Replace("/","") + "|" + dtfinal.Text.ToString().Replace("/", "") + "|\r\n";


                    //K200
                    #region K200

                    string _K200 = "SELECT DISTINCT A.IDPRD, B.CODIGOPRD,A.SALDOMOV FROM TRELSLD A(NOLOCK), TPRD B(NOLOCK) WHERE " +
                        " B.IDPRD=A.IDPRD AND B.CODCOLIGADA=A.CODCOLIGADA " +
                        "  AND  A.CODCOLIGADA=" + Session["codcoligada"].ToString() + " AND   A.IDPRD IN (SELECT IDPRD FROM TPRDFISCAL(NOLOCK) WHERE CODCOLIGADA=A.CODCOLIGADA AND SITUACAOMERCADORIA IN ('00','01','02','03','04','05','06','10')  ) " +
                        "  AND A.SEQUENCIAL=(SELECT MAX(SEQUENCIAL) FROM TRELSLD(NOLOCK) WHERE IDPRD=A.IDPRD AND CODCOLIGADA=A.CODCOLIGADA AND SALDO=2 AND DATAMOVIMENTO<='" + Convert.ToDateTime(dtfinal.Text).ToString("yyyyMMdd") + "') ORDER BY B.CODIGOPRD";



                    // For each product, the query picks the SALDO=2 row with the highest
                    // SEQUENCIAL dated on or before the final date. It keeps only products whose
                    // TPRDFISCAL situation is in the listed codes, ordered by CODIGOPRD.
                    DataTable tbk200 = dt.QuerySelect("TABELA", _K200);

                    foreach (DataRow r in tbk200.Rows)
                    {


                        // Each line holds the final date, the product code, SALDOMOV and a
                        // constant 0.
                        txt += "|K200|" + dtfinal.Text.ToString().Replace("/", "") + "|" + r["CODIGOPRD"] + "|" + r["SALDOMOV"] + "|0|\n";
                        l += 1;
                    }

                    #endregion


                    //K230
                    #region K230


                    string _K230 = "SELECT  A.CODORDEM," +
                        "(SELECT SUM(QUANTIDADELIQUIDA) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODORDEM=A.CODORDEM AND CODCOLIGADA=A.CODCOLIGADA)TOTAL, " +
                        "DTHRINICIALEFET, " +
                        "DTHRFINALEFET,"+
                        "(SELECT CODIGOPRD FROM TPRD(NOLOCK) WHERE IDPRD=C.IDPRD AND CODCOLIGADA=C.CODCOLIGADA) CODIGOPRD FROM KORDEM A(NOLOCK), "+
                        "ZLOTEPRDCOMPL B(NOLOCK),TLOTEPRD C(NOLOCK) "+
                        " WHERE A.CODORDEM=B.CODORDEM AND A.CODCOLIGADA=B.CODCOLIGADA AND C.IDLOTE=B.IDLOTE AND C.CODCOLIGADA=A.CODCOLIGADA " +
                        "AND A.DTHRINICIALEFET>='"+Convert.ToDateTime(dtinicial.Text).ToString("yyyyMMdd")+"'"+
                        "AND  A.DTHRFINALEFET<'"+Convert.ToDateTime(dtfinal.Text).AddDays(1).ToString("yyyyMMdd")+"' "+
                        " GROUP BY C.CODCOLIGADA, A.CODCOLIGADA, A.CODORDEM," +
                        "DTHRINICIALEFET, DTHRFINALEFET, C.IDPRD " +
                        " ORDER BY A.DTHRINICIALEFET";


                    // Orders qualify when their effective start is on or after the start date and
                    // their effective end is before the day after the final date, so the whole
                    // final day is included. TOTAL sums QUANTIDADELIQUIDA over every lot of the
                    // order.
                    DataTable tbk230 = dt.QuerySelect("TABELA2", _K230);

                    foreach (DataRow r in tbk230.Rows)
                    {


                        // A null start or end date makes Convert.ToDateTime throw, which sends
                        // control to the catch below.
                        txt += "|K230|" + Convert.ToDateTime(r["DTHRINICIALEFET"]).ToString("ddMMyyyy") + "|" + Convert.ToDateTime(r["DTHRFINALEFET"]).ToString("ddMMyyyy") + "|" + r["CODORDEM"] + "|" + r["CODIGOPRD"] + "|" + r["TOTAL"] + "|\n";
                        l += 1;
                    }

                    #endregion

                    //K235
                    #region K235

                    string _K235 = "SELECT SUM(QTD) QTD, DT_SAIDA,COD_ITEM " +
                       "   FROM VWSMARTBLOCOK235 " +
                       "  WHERE CODCOLIGADA='" + Session["codcoligada"].ToString() + "' AND DT_SAIDA>='" + Convert.ToDateTime(dtinicial.Text).ToString("yyyyMMdd") + "' AND DT_SAIDA " +
                       "<='" + Convert.ToDateTime(dtfinal.Text).ToString("yyyyMMdd") + "'" +
                       "   GROUP BY CODCOLIGADA, COD_ITEM,DT_SAIDA ";

                    // Quantities are summed per item and exit date, with both ends of the date
                    // range inclusive.
                    DataTable tbk235 = dt.QuerySelect("TABELA3", _K235);

                    foreach (DataRow r in tbk235.Rows)
                    {


                        txt += "|K235|"+Convert.ToDateTime(r["DT_SAIDA"]).ToString("ddMMyyyy") + "|" + r["COD_ITEM"] + "|" + r["QTD"] + "|\n";
                        l += 1;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Any failure in the three blocks stops the export before the file is written.
                    // The message is encoded with JavaScriptStringEncode so it stays inside the
                    // toastr string literal.
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "teste", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(ex.Message.TrimEnd()) + "')", true);
                    return;
                }


                // The K990 line is the last one and gets no line break.
                txt += "|K990|" + l.ToString() + "|";



                // The file name depends only on the session user, so two exports by the same user
                // overwrite each other.
                string url = AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\ZaltaTorBlocoK_" + Session["user"].ToString() + ".txt";
                System.IO.File.WriteAllText(url, txt);

                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "teste", "window.open('\\Logs//ZaltaTorBlocoK_" + Session["user"].ToString() + ".txt')", true);
            }

        }




       
    }
    #endregion
}
