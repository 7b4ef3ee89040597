/*
 * Searches block lots for the session codcoligada and feeds the results to dsBlocks. Page_Load
 * sends anyone lacking either the autenticated cookie or the session value to the login page, and
 * it sets dsBlocks's connection string on every request. btnbuscacustomer_Click then chooses
 * between two SELECTs that differ only in their filter. An exact NUMBLORIGEM match is used when a
 * block number longer than two characters was posted; otherwise a substring match on DESCRICAOLOTE
 * uses the material field.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Zaltator
{
    public partial class blocks : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HttpCookie cookie = Request.Cookies["autenticated"];

            // Both the cookie and the session value must exist. The one-argument Redirect ends the
            // request, so the lines below run only for authenticated visitors.
            if (cookie == null || Session["autenticated"] == null)
                Response.Redirect("~/login.aspx");

            dsBlocks.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
            
            
        }

        protected void btnbuscacustomer_Click(object sender, EventArgs e)
        {

            // If input_num_bloco is not posted at all, its value is null and Length throws. A
            // value of two characters or fewer falls through to the material search.
            if (Request.Form["input_num_bloco"].Length > 2)
            {
                // Both queries keep only descriptions starting with BLOCO and remove the 'BLOCO -
                // ' prefix in the output. They take QUALIDADE from ZCLASSIFICACAO and left-join
                // TLOTEPRD only on IDSTATUS=1 rows, so lots without such a row still appear.
                // Results are sorted by description, then NUMBLORIGEM descending.
                dsBlocks.SelectCommand = "SELECT A.CODCOLIGADA,QUANTIDADEBRUTA, " +
                                            "A.IDLOTE, NUMBLORIGEM, " +
                                            "REPLACE(DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE," +
                                             "COMPRIMENTOBRUTO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, " +
                                            "ALTURABRUTA,ESPESSURABRUTA, ESPESSURALIQUIDA,QUANTIDADELIQUIDA," +
                                            "(SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE ," +
                                            "QUADROTE,"+
                                            "PRANCHA"+
    
                                         " FROM ZLOTEPRDCOMPL A(NOLOCK)"+
                                           " LEFT JOIN TLOTEPRDCOMPL B(NOLOCK) ON A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA"+
                                           " LEFT JOIN TLOTEPRD(NOLOCK) ON A.IDLOTE=TLOTEPRD.IDLOTE AND TLOTEPRD.CODCOLIGADA=A.CODCOLIGADA AND TLOTEPRD.IDSTATUS=1"+
                                           " WHERE A.CODCOLIGADA=" + Session["codcoligada"] + " AND A.DESCRICAOLOTE LIKE 'BLOCO%' AND NUMBLORIGEM ='" + Request.Form["input_num_bloco"].Replace("'", "''") + "'  ORDER BY A.DESCRICAOLOTE, NUMBLORIGEM DESC";
            }
            else {
                // A missing material field becomes an empty string, giving LIKE '%%', which
                // matches every BLOCO lot of the company.
                dsBlocks.SelectCommand = "SELECT A.CODCOLIGADA,QUANTIDADEBRUTA, " +
                                            "A.IDLOTE, NUMBLORIGEM, " +
                                            "REPLACE(DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE," +
                                             "COMPRIMENTOBRUTO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, " +
                                            "ALTURABRUTA,ESPESSURABRUTA, ESPESSURALIQUIDA,QUANTIDADELIQUIDA," +
                                            "(SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE ," +
                                            "QUADROTE," +
                                            "PRANCHA" +
    
                                         " FROM ZLOTEPRDCOMPL A(NOLOCK)" +
                                           " LEFT JOIN TLOTEPRDCOMPL B(NOLOCK) ON A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA" +
                                           " LEFT JOIN TLOTEPRD(NOLOCK) ON A.IDLOTE=TLOTEPRD.IDLOTE AND TLOTEPRD.CODCOLIGADA=A.CODCOLIGADA AND TLOTEPRD.IDSTATUS=1" +
                                           " WHERE A.CODCOLIGADA=" + Session["codcoligada"] + " AND A.DESCRICAOLOTE LIKE 'BLOCO%' AND DESCRICAOLOTE LIKE '%" + (Request.Form["input_material"] ?? "").Replace("'", "''") + "%'  ORDER BY A.DESCRICAOLOTE, NUMBLORIGEM DESC";
            }

        }

        
    }
}
