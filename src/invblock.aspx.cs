/*
 * Runs a block-lot search for one coligada on demand. Page_Load gives the dsBlock SqlDataSource
 * its stoneconnection connection string on every request. The search button reads raw posted form
 * fields, clears dsBlock's parameters and installs one of two SELECT commands, using the coligada
 * chosen in the input_coligada drop-down. After a new query, and again after sorting,
 * upModal.Update() re-renders only that partial-render region.
 */
using System;
using System.Web.UI;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Zaltator.classes;

namespace Zaltator
{
    public partial class invblock : System.Web.UI.Page
    {
        public string _codcoligada = "1";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Assigned on every request, postbacks included, so dsBlock always has a connection
            // before any later select in the page cycle. This matters after the search handler
            // swaps its command.
            dsBlock.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;

        }

        /// <summary>
        /// Picks one of three outcomes from the raw form values. With both fields empty, nothing
        /// changes. A block number longer than two characters searches for an exact NUMBLORIGEM.
        /// Anything else searches by material text; for example, a block number of 'AB' (length 2)
        /// falls through to the material search.
        /// </summary>
        protected void btnbuscacustomer_Click(object sender, EventArgs e)
        {
            // Request.Form values are indexed directly, so both inputs must be present in the
            // post. An absent field returns null and .Length throws.
            if (Request.Form["input_num_bloco"].Length == 0 && Request.Form["input_material"].Length == 0)
            {
            }
            else if (Request.Form["input_num_bloco"].Length > 2)

            {
                // Clearing first keeps parameters from an earlier search out of this command. Each
                // branch then declares only the names its own SQL uses.
                dsBlock.SelectParameters.Clear();
                dsBlock.SelectParameters.Add(new Parameter("coligada", TypeCode.String, input_coligada.SelectedValue));
                dsBlock.SelectParameters.Add(new Parameter("numbloco", TypeCode.String, Request.Form["input_num_bloco"]) { ConvertEmptyStringToNull = false });
                // Strips the 'BLOCO - ' prefix from the shown description and fetches quality and
                // status text through correlated subqueries. Only lots whose description starts
                // with BLOCO are kept. The LEFT JOINs keep a lot that has no TLOTEPRDCOMPL or
                // TLOTEPRD row; in that case STATUSBLOCO comes back null.
                dsBlock.SelectCommand = @"SELECT A.CODCOLIGADA,QUANTIDADEBRUTA, 
                                            A.IDLOTE, NUMBLORIGEM, 
                                            REPLACE(DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE,
                                             COMPRIMENTOBRUTO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, 
                                            ALTURABRUTA,ESPESSURABRUTA, ESPESSURALIQUIDA,QUANTIDADELIQUIDA,
                                            (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE ,
                                            (SELECT DESCRICAO FROM TSTATUSLOTEPRD WHERE IDSTATUS=TLOTEPRD.IDSTATUS) STATUSBLOCO,
                                            QUADROTE, A.GUID,
                                            PRANCHA
    
                                         FROM ZLOTEPRDCOMPL A(NOLOCK)
                                           LEFT JOIN TLOTEPRDCOMPL B(NOLOCK) ON A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA
                                           LEFT JOIN TLOTEPRD(NOLOCK) ON A.IDLOTE=TLOTEPRD.IDLOTE AND TLOTEPRD.CODCOLIGADA=A.CODCOLIGADA 
                                           WHERE A.CODCOLIGADA=@coligada AND A.DESCRICAOLOTE LIKE 'BLOCO%' AND NUMBLORIGEM =@numbloco  ORDER BY A.DESCRICAOLOTE, NUMBLORIGEM DESC";
               
                upModal.Update();
            }

            else
            {
                dsBlock.SelectParameters.Clear();
                dsBlock.SelectParameters.Add(new Parameter("coligada", TypeCode.String, input_coligada.SelectedValue));
                // Keeping an empty material as '' makes the pattern '%' + '' + '%' = '%%', which
                // matches every BLOCO lot. A null would make the concatenated pattern null, and no
                // row would match.
                dsBlock.SelectParameters.Add(new Parameter("material", TypeCode.String, Request.Form["input_material"]) { ConvertEmptyStringToNull = false });
                // Same columns and joins as the block-number query; only the WHERE filter differs,
                // a substring match on DESCRICAOLOTE. Any change to the column list has to be made
                // in both commands.
                dsBlock.SelectCommand = @"SELECT A.CODCOLIGADA,QUANTIDADEBRUTA, 
                                            A.IDLOTE, NUMBLORIGEM, 
                                            REPLACE(DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE,
                                             COMPRIMENTOBRUTO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, 
                                            ALTURABRUTA,ESPESSURABRUTA, ESPESSURALIQUIDA,QUANTIDADELIQUIDA,
                                            (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE ,
                                            (SELECT DESCRICAO FROM TSTATUSLOTEPRD WHERE IDSTATUS=TLOTEPRD.IDSTATUS) STATUSBLOCO,

                                            QUADROTE, A.GUID,
                                            PRANCHA
    
                                         FROM ZLOTEPRDCOMPL A(NOLOCK)
                                           LEFT JOIN TLOTEPRDCOMPL B(NOLOCK) ON A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA
                                           LEFT JOIN TLOTEPRD(NOLOCK) ON A.IDLOTE=TLOTEPRD.IDLOTE AND TLOTEPRD.CODCOLIGADA=A.CODCOLIGADA 
                                           WHERE A.CODCOLIGADA=@coligada AND A.DESCRICAOLOTE LIKE 'BLOCO%' AND DESCRICAOLOTE LIKE '%' + @material + '%'  ORDER BY A.DESCRICAOLOTE, NUMBLORIGEM DESC";
              
                upModal.Update();
            }


        }

        /// <summary>
        /// Sorting causes a postback; refreshing upModal makes the re-sorted rows appear without
        /// reloading the whole page.
        /// </summary>
        protected void GridView1_Sorted(object sender, EventArgs e)
        {
            upModal.Update();
        }
    }
}
