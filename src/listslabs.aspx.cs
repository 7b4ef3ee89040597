/*
 * Grid page whose Search handler replaces the dsChapas query with one filtered by the posted
 * input_bloco value and the session's codfilial and codcoligada, then rebinds GridView1; Page_Load
 * binds only while the grid has no header row.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace Zaltator
{
    public partial class listslabs : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }
        protected void Search(object sender, EventArgs e)
        {
             
                // UNION ALL of a TLOTEPRDLOC half (SALDOFISICO2) and a TLOTETERCEIROS half
                // (SALDO), each TOP 100, so up to 200 rows, sorted together by RGLOTE. Both keep
                // CODLOC '01', balance above 0.2, descriptions starting with 'chapa', and
                // CODCAVALETE null or under 3 characters ('AB' passes, 'ABC' does not).
                this.dsChapas.SelectCommand = "SELECT TOP 100 Z.ESPESSURALIQUIDA,CODLOCALIZACAO, CODCLASSIFICACAO, comprimentoliquido, alturaliquida,  Z.IDLOTE, RGLOTE, REPLACE(DESCRICAOLOTE,'CHAPA','') DESCRICAOLOTE, QUANTIDADELIQUIDA, NUMBLORIGEM " +
                                                  " FROM ZLOTEPRDCOMPL Z(NOLOCK)\r\n                 JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE = T.IDLOTE AND Z.CODCOLIGADA = T.CODCOLIGADA AND\r\n                T.CODFILIAL = @codfilial AND T.CODLOC = '01' AND (CODCAVALETE IS NULL OR LEN(CODCAVALETE)<3) AND SALDOFISICO2 > 0.2 WHERE Z.CODCOLIGADA = @codcoligada AND DESCRICAOLOTE LIKE 'chapa%' AND NUMBLORIGEM=@bloco   UNION ALL   SELECT TOP 100 Z.ESPESSURALIQUIDA,CODLOCALIZACAO, CODCLASSIFICACAO, comprimentoliquido, alturaliquida,  Z.IDLOTE, RGLOTE, REPLACE(DESCRICAOLOTE,'CHAPA','') DESCRICAOLOTE, QUANTIDADELIQUIDA, NUMBLORIGEM " +
                                                  " FROM ZLOTEPRDCOMPL Z(NOLOCK)\r\n                 JOIN TLOTETERCEIROS T(NOLOCK) ON Z.IDLOTE = T.IDLOTE AND Z.CODCOLIGADA = T.CODCOLIGADA AND\r\n                T.CODFILIAL = @codfilial AND T.CODLOC = '01' AND(CODCAVALETE IS NULL OR LEN(CODCAVALETE) < 3) AND SALDO > 0.2 WHERE Z.CODCOLIGADA = @codcoligada AND DESCRICAOLOTE LIKE 'chapa%' AND NUMBLORIGEM = @bloco ORDER BY RGLOTE";
                // Cleared first so the three parameters are not added on top of earlier ones.
                this.dsChapas.SelectParameters.Clear();
                this.dsChapas.SelectParameters.Add(new SessionParameter("codfilial", "codfilial"));
                this.dsChapas.SelectParameters.Add(new SessionParameter("codcoligada", "codcoligada"));
                this.dsChapas.SelectParameters.Add(new FormParameter("bloco", "input_bloco"));

                dsChapas.DataBind();
                GridView1.DataBind();
                // Binding builds a new header row, so the thead marking is set again.
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            
        }
    }
}
