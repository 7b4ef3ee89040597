/*
 * Looks up sheet lots for a typed block number within the session's company and shows them grouped
 * by material, refreshing only the grid's update panel.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Sofint.Lib;
using System.Data.SqlClient;

namespace Zaltator
{
    public partial class eletrobundle : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void gerark(object sender, EventArgs e)
        {
            // Counts, minimum cost and area sum are grouped by material description, only
            // descriptions starting with CHAPA are included, and M3 is always zero.
            dsBlocos.SelectCommand = @"select COUNT(IDLOTE) QTDCHAPAS ,NUMBLORIGEM, DESCRICAOLOTE MATERIAL, MIN(CUSTOPRODUCAO) CUSTO ,SUM(QUANTIDADELIQUIDA)M2, COUNT(IDLOTE) UNIDADES, 0 M3 from ZLOTEPRDCOMPL(NOLOCK) WHERE NUMBLORIGEM=@numerobloco AND CODCOLIGADA=@codcoligada AND DESCRICAOLOTE LIKE 'CHAPA%' GROUP BY DESCRICAOLOTE, NUMBLORIGEM ORDER BY DESCRICAOLOTE";
            dsBlocos.SelectParameters.Clear();
            // With empty-to-null conversion off, an empty box is sent as an empty string rather
            // than NULL.
            dsBlocos.SelectParameters.Add(new Parameter("numerobloco", TypeCode.String, numerobloco.Text) { ConvertEmptyStringToNull = false });
            dsBlocos.SelectParameters.Add(new Parameter("codcoligada", TypeCode.String, Session["codcoligada"].ToString()) { ConvertEmptyStringToNull = false });

            dsBlocos.DataBind();
            GridView1.DataBind();
            UpdatePanel1.Update();
        }
    }
}
