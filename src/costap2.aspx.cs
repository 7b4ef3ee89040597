/*
 * Shows the CHAPA lots of one block number for the session company, grouped by description, then
 * rebinds a second grid from dsSerrada as it is configured.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.Configuration;

using Sofint.Lib;


namespace Zaltator
{
    public partial class costap2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void gerark(object sender, EventArgs e)
        {
            // Groups ZLOTEPRDCOMPL rows whose description starts with CHAPA by description and
            // block. COUNT(IDLOTE) serves as both QTDCHAPAS and UNIDADES, CUSTO is the lowest
            // CUSTOPRODUCAO in the group, and M3 is always 0.
            dsBlocos.SelectCommand = "select MAX(CODORDEM) CODORDEM, COUNT(IDLOTE) QTDCHAPAS ,NUMBLORIGEM, UPPER(DESCRICAOLOTE) MATERIAL, MIN(CUSTOPRODUCAO) CUSTO ,SUM(QUANTIDADELIQUIDA)M2, COUNT(IDLOTE) UNIDADES, 0 M3 from ZLOTEPRDCOMPL(NOLOCK) WHERE NUMBLORIGEM=@numbloco AND CODCOLIGADA=@codcoligada AND DESCRICAOLOTE LIKE 'CHAPA%' GROUP BY DESCRICAOLOTE, NUMBLORIGEM ORDER BY DESCRICAOLOTE";
            dsBlocos.SelectParameters.Clear();
            dsBlocos.SelectParameters.Add("numbloco", numerobloco.Text);
            dsBlocos.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());

            dsBlocos.DataBind();
            GridView1.DataBind();
            UpdatePanel1.Update();

            // dsSerrada keeps whatever select command and parameters it already has; only the
            // rebind happens here.
            dsSerrada.DataBind();
            GridView2.DataBind();
            UpdatePanel2.Update();

        }
    }
}
