/*
 * Searches stock lots and shows them in a grid. Each load sets the connection string, binds the
 * grid if it has no header yet, and renders the header as thead. The search button replaces the
 * data source's select command with either a prefix search on RGLOTE or a substring search on the
 * description. It then sets @filtro through DefineFiltro, and the grid rebinds from the changed
 * data source later in the same request.
 */
namespace Zaltator
{
    using System;
    using System.Web;                           
    using System.Web.UI;                        
    using System.Web.UI.WebControls;            
    using System.Web.UI.HtmlControls;           
    using System.Data.SqlClient;
    using System.Configuration;

    public partial class tiles : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This is set before any binding, so every select uses the configured connection,
            // including the one on the next line.
            dsSlabsMI.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader; 
        }

       
        protected void Button2_Click(object sender, EventArgs e)
        {
            // When both fields are empty, the current query is left as it is. The block number
            // takes priority: with block '1234', only the RGLOTE prefix search runs, whatever the
            // material holds. A field of one or two characters does not search, so block 'AB' with
            // an empty material changes nothing.
            if((Request.Form["input_num_bloco"].Length == 0 ) && ( Request.Form["input_material"].Length == 0  ))
                {
                }
            else if (Request.Form["input_num_bloco"].Length > 2)
            {
                // Selects lots of the session's company whose trimmed CODCAVALETE is null and
                // whose description does not start with CHAPA or BLOCO. The description has the
                // substrings '0,030' and '0,020' removed, and the gross thickness is multiplied by
                // 100.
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
                  WHERE ZLOTEPRDCOMPL.CODCOLIGADA=" + Session["codcoligada"] +" AND RTRIM(LTRIM(CODCAVALETE)) IS NULL AND " +
                         @"ZLOTEPRDCOMPL.DESCRICAOLOTE NOT LIKE 'CHAPA%' AND DESCRICAOLOTE NOT LIKE 'BLOCO%' AND RGLOTE LIKE @filtro ORDER BY DESCRICAOLOTE, RGLOTE";
                DefineFiltro(Request.Form["input_num_bloco"] + "%");
              
            }
            else if (Request.Form["input_material"].Length > 2)
            {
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
                  WHERE ZLOTEPRDCOMPL.CODCOLIGADA=" + Session["codcoligada"] + " AND (RTRIM(LTRIM(CODCAVALETE))) IS NULL AND " +
                         @"ZLOTEPRDCOMPL.DESCRICAOLOTE NOT LIKE 'CHAPA%' AND DESCRICAOLOTE NOT LIKE 'BLOCO%' AND DESCRICAOLOTE LIKE @filtro AND B.IDSTATUS NOT IN (114,6,1500006) ORDER BY DESCRICAOLOTE, RGLOTE";
                // The surrounding % signs match the material anywhere in the description, so
                // 'nero' becomes '%nero%'. Only this query also excludes the listed IDSTATUS
                // values.
                DefineFiltro("%" + Request.Form["input_material"] + "%");
            }
        }

        /// <summary>
        /// Adds the filtro parameter on the first call and afterwards only replaces its
        /// DefaultValue, so repeated searches never add a second parameter with the same name.
        /// </summary>
        private void DefineFiltro(string valor)
        {
            Parameter filtro = dsSlabsMI.SelectParameters["filtro"];
            if (filtro == null)
                dsSlabsMI.SelectParameters.Add("filtro", valor);
            else
                filtro.DefaultValue = valor;
        }
    }
}
