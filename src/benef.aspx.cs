/*
 * Searches stock lots that come from one block and shows them in GridView1. btnBusca first looks
 * up a storage location of type 'A' for the session's company. It then rebuilds dsCarga's query
 * from that location, the industry branch in app settings, the chosen source stage and the typed
 * block number. It writes those inputs to a per-user debug file and rebinds the grid. Every
 * handler here reads Session["codcoligada"], so a missing session value makes ToString throw.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;


namespace Zaltator
{
    public partial class benef : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }


        protected void btnBusca(Object sender, EventArgs e)
        {
            SqlConnection sqlcon1 = new SqlConnection();
            sqlcon1 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand command1 = new SqlCommand("", sqlcon1);
            
            sqlcon1.Open();
            // TOP 1 keeps a single location code even when several type 'A' locations exist; if
            // none exist, ExecuteScalar returns null and the ToString below throws.
            command1.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND TIPOLOCAL='A' ";
            command1.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());

            string local = command1.ExecuteScalar().ToString();

            sqlcon1.Close();

            // Keeps lots that are not flagged REAPROV, hold a physical balance of at least 1 at
            // that branch and location, and whose product's CODTB3FAT equals the chosen stage.
            dsCarga.SelectCommand = "SELECT A.IDPRD, A.IDLOTE, DESCRICAOLOTE, RGLOTE " +
                                        ",COMPRIMENTOBRUTO, ALTURABRUTA, QUANTIDADEBRUTA, QUANTIDADELIQUIDA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ESPESSURALIQUIDA " +
                                        "FROM ZLOTEPRDCOMPL A(NOLOCK), TLOTEPRDLOC B(NOLOCK), TPRD C(NOLOCK) " +

                                        "WHERE (A.REAPROV=0 OR A.REAPROV IS NULL) AND " +
                                              " A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA AND " +
                                              "C.IDPRD=A.IDPRD AND C.CODCOLIGADA=A.CODCOLIGADA AND " +
                                              "B.CODFILIAL=@filial AND B.CODLOC=@codloc AND B.SALDOFISICO2>=1 " +
                                              "AND C.CODTB3FAT=@estagio AND NUMBLORIGEM=@bloco AND A.CODCOLIGADA=@codcoligada " +
                                              "ORDER BY A.IDLOTE ASC";
            // Cleared first so a repeated search does not add a second parameter with the same
            // name.
            dsCarga.SelectParameters.Clear();
            AddSelectParameter("filial", ConfigurationManager.AppSettings["filialindustria"].ToString());
            AddSelectParameter("codloc", local);
            AddSelectParameter("estagio", estagioorigem.SelectedValue);
            AddSelectParameter("bloco", tbBloco.Text);
            AddSelectParameter("codcoligada", Session["codcoligada"].ToString());

            string log = "";
            // WriteAllText overwrites the file on each search and throws if the Logs folder is
            // absent.
            string nomearq = AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\LogDebugBenef_" + Session["user"] + ".txt";

            log = log + "\nUsuário: " + Session["user"] + "\n\r";
            log = log + "\nColigada: " + Session["codcoligada"] + "\n\r";
            log = log + "\nLocal Estoque: " + local + "\n\r";
            log = log + "\nCodigo TB5: " + estagioorigem.SelectedValue + "\n\r";
            log = log + "\nFilial: " + ConfigurationManager.AppSettings["filialindustria"].ToString();
            log = log + "\nBloco : " + tbBloco.Text + "\n\r";

            File.WriteAllText(nomearq, log);

            dsCarga.DataBind();
            GridView1.DataBind();
            // Rebinding recreates the header row, so its section is set again.
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        private void AddSelectParameter(string name, string value)
        {
            Parameter parameter = new Parameter(name, TypeCode.String, value);
            // An empty block box is then sent as '' rather than null, which keeps SqlDataSource
            // from cancelling the select for a null parameter.
            parameter.ConvertEmptyStringToNull = false;
            dsCarga.SelectParameters.Add(parameter);
        }

        protected void dsPolitriz_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Parameters[0] is whichever parameter comes first in the data source's command, so
            // the markup order decides which value receives the company code.
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }

        protected void dsLocal_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }

        protected void postMovBen(Object sender, EventArgs e)
        {
            SqlConnection conn = new SqlConnection();
            conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand command1 = new SqlCommand("", conn);

            conn.Open();
            string mycoligada = Session["codcoligada"].ToString();

            conn.Close();

        }
    }
}
