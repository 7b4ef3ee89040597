/*
 * Lists lots of one block that sit at a stock location and match an origin stage, and shows them
 * in GridView1. btnBusca first reads a location code with a direct query. It then rebuilds
 * dsCarga's SQL from that code, the session codcoligada and codfilial, the selected stage and the
 * typed block number, and rebinds the grid. The two Selecting handlers put the session codcoligada
 * into the first parameter of their data sources.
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
using Sofint.Lib;

namespace Zaltator
{
    public partial class benerep : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The grid is bound here only if it has no header row yet, so HeaderRow is not null
            // when its section is set on the next line.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }


        protected void btnBusca(object sender, EventArgs e)
        {
            


            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand scmd = new SqlCommand("", cn);
            cn.Open();
            scmd.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + Session["codcoligada"].ToString() + " AND TIPOLOCAL='A' ";
            // ExecuteScalar returns the first column of the first matching row. If no location
            // with TIPOLOCAL 'A' exists, it returns null and ToString throws before any search
            // runs.
            string codloc = scmd.ExecuteScalar().ToString();
            cn.Close();

            // Rows are kept only where SALDOFISICO2 is at least 1 at location codloc,
            // DESCRICAOLOTE contains the selected stage and NUMBLORIGEM equals the typed block.
            // Single quotes in both inputs are doubled so they stay inside the quoted literals.
            dsCarga.SelectCommand = "SELECT A.IDPRD, A.IDLOTE, DESCRICAOLOTE, RGLOTE ,COMPRIMENTOBRUTO, ALTURABRUTA, QUANTIDADEBRUTA, QUANTIDADELIQUIDA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ESPESSURALIQUIDA " +
    "                                        FROM ZLOTEPRDCOMPL A(NOLOCK), TLOTEPRDLOC B(NOLOCK)"+
    "                                        WHERE A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA AND B.CODFILIAL="+Session["codfilial"]+" AND B.CODLOC='" + codloc + "' AND B.SALDOFISICO2>=1 AND A.DESCRICAOLOTE LIKE '%"+estagioorigem.SelectedValue.Replace("'", "''")+"%' "+
    "                                        AND NUMBLORIGEM='" + tbBloco.Text.Replace("'", "''") + "' AND A.CODCOLIGADA="+Session["codcoligada"].ToString()+" ORDER BY A.IDLOTE ASC";
            dsCarga.DataBind();
            GridView1.DataBind();
            // Rebinding recreates the header row, so the thead section has to be set again after
            // DataBind.
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;          
        }


        protected void dsPolitriz_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }

        protected void dsLocal_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
           
        }
    }
}
