/*
 * Lists raw slab lots for the session's company in GridView1 through dsSlabsMI, keeping only lots
 * whose description starts with CHAPA and that have no CODCAVALETE. Page_Load checks the session,
 * points the data source at the stoneconnection string and binds once so a header row exists.
 * Button2_Click then swaps in a parameterised select, filtered either by origin block number or by
 * material text. The search values are read straight from the posted form, not from server
 * controls.
 */
using System;
using System.Collections.Generic;



using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Configuration;


namespace Zaltator 
{
    public partial class slabs : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["autenticated"] == null)
            {
                Response.Redirect("~/login.aspx");

            }
            // The connection string is set on every request before any bind, because both the bind
            // just below and a later rebind with a new select command need it.
            dsSlabsMI.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
            // Binding only when no header row exists yet makes HeaderRow non-null for the thead
            // assignment.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            // When both fields are empty the current command stays. Block number wins over
            // material when both are filled, and a value of one or two characters changes nothing.
            if (Request.Form["input_num_bloco"].Length == 0 && Request.Form["input_material"].Length == 0)
            {
            }
            else if (Request.Form["input_num_bloco"].Length > 2)
            {
                // The old parameter is removed first, so a repeated search does not add a second
                // numbloco entry.
                if (dsSlabsMI.SelectParameters["numbloco"] != null)
                {
                    dsSlabsMI.SelectParameters.Remove(dsSlabsMI.SelectParameters["numbloco"]);
                }
                dsSlabsMI.SelectParameters.Add("numbloco", Request.Form["input_num_bloco"]);
                // Both branches return the same columns: the description with '0,030' and '0,020'
                // removed, the thickness times 100, and the quality and status text looked up by
                // code. RTRIM(LTRIM(NULL)) stays NULL, so only a NULL CODCAVALETE passes, and an
                // empty string trims to '' and is left out.
                dsSlabsMI.SelectCommand = @"SELECT 
                ZLOTEPRDCOMPL.IDLOTE,
                RGLOTE,
                REPLACE(REPLACE(DESCRICAOLOTE,'0,030',''),'0,020','') DESCRICAOLOTE,
                NUMBLORIGEM,
                COMPRIMENTOBRUTO,
                ALTURABRUTA,
                ESPESSURABRUTA*100 espessurabruta,
                QUANTIDADEBRUTA,
                COMPRIMENTOLIQUIDO,
                (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=zloteprdcompl.CODCLASSIFICACAO) QUALIDADE ,
                ALTURALIQUIDA,
                QUANTIDADELIQUIDA,
                (SELECT DESCRICAO FROM TSTATUSLOTEPRD A(NOLOCK) WHERE  A.IDSTATUS=B.IDSTATUS ) STATUSCHAPA
                FROM ZLOTEPRDCOMPL(NOLOCK)
                 JOIN TLOTEPRD B(NOLOCK) ON ZLOTEPRDCOMPL.IDLOTE=B.IDLOTE AND B.CODCOLIGADA=ZLOTEPRDCOMPL.CODCOLIGADA
                  WHERE ZLOTEPRDCOMPL.CODCOLIGADA=" + Session["codcoligada"].ToString() + @" AND RTRIM(LTRIM(CODCAVALETE)) IS NULL AND 
                         ZLOTEPRDCOMPL.DESCRICAOLOTE LIKE 'CHAPA%' AND NUMBLORIGEM=@numbloco ORDER BY DESCRICAOLOTE, RGLOTE";
            }
            else if (Request.Form["input_material"].Length > 2)
            {
                if (dsSlabsMI.SelectParameters["material"] != null)
                {
                    dsSlabsMI.SelectParameters.Remove(dsSlabsMI.SelectParameters["material"]);
                }
                dsSlabsMI.SelectParameters.Add("material", Request.Form["input_material"]);
                // This matches the material anywhere in the description and, unlike the block
                // search, also leaves out the listed IDSTATUS values.
                dsSlabsMI.SelectCommand = @"SELECT 
                ZLOTEPRDCOMPL.IDLOTE,
                RGLOTE,
                REPLACE(REPLACE(DESCRICAOLOTE,'0,030',''),'0,020','') DESCRICAOLOTE,
                NUMBLORIGEM,
                COMPRIMENTOBRUTO,
                ALTURABRUTA,
                ESPESSURABRUTA*100 espessurabruta,
                QUANTIDADEBRUTA,
                COMPRIMENTOLIQUIDO,
                (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=zloteprdcompl.CODCLASSIFICACAO) QUALIDADE ,
                ALTURALIQUIDA,
                QUANTIDADELIQUIDA,
                (SELECT DESCRICAO FROM TSTATUSLOTEPRD A(NOLOCK) WHERE  A.IDSTATUS=B.IDSTATUS ) STATUSCHAPA
                FROM ZLOTEPRDCOMPL(NOLOCK)
                 JOIN TLOTEPRD B(NOLOCK) ON ZLOTEPRDCOMPL.IDLOTE=B.IDLOTE AND B.CODCOLIGADA=ZLOTEPRDCOMPL.CODCOLIGADA
                  WHERE ZLOTEPRDCOMPL.CODCOLIGADA=" + Session["codcoligada"].ToString() + @" AND (RTRIM(LTRIM(CODCAVALETE))) IS NULL AND 
                         ZLOTEPRDCOMPL.DESCRICAOLOTE LIKE 'CHAPA%' AND DESCRICAOLOTE LIKE '%' + @material + '%' AND B.IDSTATUS NOT IN (114,6,1500006) ORDER BY DESCRICAOLOTE, RGLOTE";
            }
        }
    }
}
