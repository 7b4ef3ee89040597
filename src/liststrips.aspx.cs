/*
 * Grid page whose Search handler replaces the dsChapas query with one filtered by the posted
 * input_bloco value and the session's codfilial and codcoligada, then rebinds GridView1.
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
    public partial class liststrips : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }


        protected void Search(object sender, EventArgs e)
        {
               
                // Returns at most 100 TLOTEPRDLOC lots with CODLOC '01', SALDOFISICO2 above 0.2,
                // descriptions starting with 'TIRA', and CODCAVALETE null or under 3 characters,
                // e.g. 'AB' passes and 'ABC' does not.
                this.dsChapas.SelectCommand = "SELECT TOP 100 Z.ESPESSURALIQUIDA,CODLOCALIZACAO, CODCLASSIFICACAO, comprimentoliquido, alturaliquida,  Z.IDLOTE, RGLOTE, REPLACE(DESCRICAOLOTE,'CHAPA','') DESCRICAOLOTE, QUANTIDADELIQUIDA, NUMBLORIGEM " +
                                                  " FROM ZLOTEPRDCOMPL Z(NOLOCK)\r\n                 JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE = T.IDLOTE AND Z.CODCOLIGADA = T.CODCOLIGADA AND\r\n                T.CODFILIAL = @codfilial AND T.CODLOC = '01' AND (CODCAVALETE IS NULL OR LEN(CODCAVALETE)<3) AND SALDOFISICO2 > 0.2 WHERE Z.CODCOLIGADA = @codcoligada AND DESCRICAOLOTE LIKE 'TIRA%' AND NUMBLORIGEM=@bloco ORDER BY RGLOTE";
                // Cleared first so parameters do not stack across searches.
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
