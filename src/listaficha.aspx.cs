/*
 * Inserts KATVORDEMMP rows for the order given by the "order" query string. Page_Load also runs on
 * the postback that raises insereitem. When ZKITEMMP has no item for that order and the session's
 * codcoligada, it registers an alert and then a script that closes the window. insereitem takes a
 * new key from the DAO and reads the quantity and the product chosen in DropDownList1. It then
 * finds an active structure code whose components include one of the order's ZKITEMMP products and
 * inserts one row. An empty quantity or a missing structure shows an alert instead.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using Newtonsoft.Json;
using static Zaltator.classes.DAO;

namespace Zaltator
{
    public partial class listaficha : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmd = new SqlCommand("SELECT TOP 1 IDPRD FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", con);
            cmd.Parameters.AddWithValue("@codordem", Request.QueryString["order"] ?? "");
            // A missing codcoligada is sent as SQL NULL, which matches no CODCOLIGADA, so the
            // lookup returns null and the page closes.
            cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"] ?? DBNull.Value);
            con.Open();
            object Idbloco = cmd.ExecuteScalar();

            if (Idbloco == null)
            {
                con.Close();
                // The two scripts need distinct keys to both be registered; they run in
                // registration order, so the alert shows before window.close.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "alert('Você somente pode apontar consumo, após ter selecionado os blocos da Serrada !');", true);
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Fechar", "window.close()", true);
            }
            else
            {
                con.Close();
            }
        }
        protected void insereitem(Object sender, EventArgs e)
        {

            classes.DAO Dao = new classes.DAO();
            //gravar o usuario no RecCreatedBy
            string CodUsuario = Session["user"].ToString();

            string ordem = Request.QueryString["order"];

            // NewKey is called before any validation, so a key is requested even when no row is
            // inserted.
            string idmat = Dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();

            string idproduto = "0";
            // Commas become dots, e.g. "2,75" becomes "2.75"; the string is passed unchanged for
            // SQL Server to convert on insert.
            string qty = qtdconsumo.Text.Replace(",", ".");
            // The handler must be raised by a Button, or this cast throws.
            Button btn = (Button)sender;
            idproduto = DropDownList1.SelectedValue;

            if (qty == null || qty == "")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "alert('Informe a quantidade do produto !');", true);
            }
            else
            {
                SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                // The CODCOLIGADA match comes from correlating ZKITEMMP with each component row,
                // not from the session, and only structures with STATUSESTR=1 qualify.
                SqlCommand cmd = new SqlCommand("SELECT TOP 1 A.CODESTRUTURA FROM KCOMPONENTE A(NOLOCK), KESTRUTURA B(NOLOCK) WHERE A.CODESTRUTURA=B.CODESTRUTURA AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.IDPRODUTO IN(SELECT IDPRD FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=A.CODCOLIGADA AND B.STATUSESTR=1)", con);
                cmd.Parameters.AddWithValue("@codordem", Request.QueryString["order"] ?? "");
                con.Open();
                // Null means no row matched: none of the order's products is a component of such a
                // structure.
                string codestrutura = (string)cmd.ExecuteScalar();

                if (codestrutura == null)
                {
                    con.Close();
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "alert('Os Blocos desta Serrada não são componentes de nenhuma Ficha-Técnica');", true);
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Fechar", "window.close()", true);
                }
                else
                {
                    // The row is stored under the session's company; CODFILIAL is fixed at 1.
                    SqlCommand Insert = new SqlCommand("INSERT INTO KATVORDEMMP (QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(0,0,'Base',0,0,@codestrutura,@idmat,@codcoligada,1,@codordem,@idproduto,@quantidade,getdate(),@usuario)", con);
                    Insert.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
                    Insert.Parameters.AddWithValue("@codestrutura", codestrutura);
                    Insert.Parameters.AddWithValue("@idmat", idmat);
                    Insert.Parameters.AddWithValue("@codordem", ordem ?? "");
                    Insert.Parameters.AddWithValue("@idproduto", idproduto);
                    Insert.Parameters.AddWithValue("@quantidade", qty);
                    Insert.Parameters.AddWithValue("@usuario", CodUsuario);
                    Insert.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
    }
}
