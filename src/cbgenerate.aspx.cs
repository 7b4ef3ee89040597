/*
 * Builds the slab lots of one block of a sawing order, whose number comes from the "order" query
 * value, and lists that block's stock movements in GridView1. gerachapas first refuses to run if
 * the order already has a negative stock movement. It then deletes this block's earlier lots that
 * have no movement yet, reads the block's rows from VWZALTATOR901, and inserts one TLOTEPRD,
 * TLOTEPRDCOMPL and ZLOTEPRDCOMPL row per slab, all in one transaction. Page_Load must fill
 * globalcoligada before gerachapas runs, because gerachapas builds its SQL text from it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Script.Serialization;
using System.Data;
using Zaltator.classes;
using Sofint.Lib;
using System.Runtime.Remoting.Messaging;

namespace Zaltator
{
    public partial class cbgenerate : System.Web.UI.Page
    {

        /// <summary>
        /// Company code taken from the session in Page_Load and pasted into the SQL text of
        /// gerachapas; it stays empty until Page_Load has run.
        /// </summary>
        string globalcoligada = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a company code nothing on the page can be scoped, so the response stops here
            // with an expired-session message.
            if (Session["codcoligada"] == null)
            {
                Response.Write("Sua sessão expirou. Efetue o login novamente.");
                Response.End();
                return;
            }

            globalcoligada = Session["codcoligada"].ToString();

            // HeaderRow is null until the grid has been bound once, so binding here lets the next
            // line mark the header as a table head section.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            // The order number comes from the query string and is HTML-encoded before it goes into
            // the page title.
            Title = "Serrada " + HttpUtility.HtmlEncode(Request.QueryString["order"]) + " - Geração de Chapas Brutas";
             
        }

        /// <summary>
        /// Fills the select parameters by position, first the order and then the chosen block, so
        /// it depends on the order in which dsMovEstoque declares them.
        /// </summary>
        protected void dsMovEstoque_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {

            e.Command.Parameters[0].Value = Request.QueryString["order"];
            e.Command.Parameters[1].Value = DropDownList1.SelectedValue;

        }
         
        /// <summary>
        /// Generation runs in this order: date check, stock check, transaction, deletion of earlier
        /// unmoved lots, reading of the block rows, then inserts for each slab. Any insert failure
        /// rolls everything back.
        /// </summary>
        protected void gerachapas(object sender, EventArgs e)
        {

            // Only an empty date is caught here. A text that does not parse throws later at
            // Convert.ToDateTime, and the finally block then closes the connection.
            if (dataentrada.Text == "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('Informe a Data de Entrada das Chapas Brutas !')", true);
                return;
            }

            DAO dao = new DAO();
            string username = Session["user"].ToString();
            string order = Request.QueryString["order"];

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            try {

            // The query returns '1' if any movement of this order has a negative quantity, and
            // null if none does. A null result casts to a null string, so the comparison below
            // fails and generation goes on.
            SqlCommand command = new SqlCommand("select  TOP 1 '1'  from kmovestoque(nolock) where codordem =@order and QTDE < 0 AND codcoligada =" + Session["codcoligada"].ToString(), conn);
            command.Parameters.AddWithValue("@order", order ?? "");
            string existebaixa = (string)command.ExecuteScalar();
            if (existebaixa == "1")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('As Chapas Brutas desta Serrada já estão no Estoque !')", true);
                conn.Close();
                return;
            }

            // The transaction starts only after the check. The reused command must be enlisted in
            // it, because a command on a connection with an open transaction has to carry that
            // transaction.
            SqlTransaction tr = conn.BeginTransaction();
            command.Transaction = tr;
            // @order, added for the check, stays on the command, so both deletes reuse it together
            // with the chosen block.
            command.Parameters.AddWithValue("@idloteorigem", DropDownList1.SelectedValue);
            // TLOTEPRD is cleared first because its IN subquery reads ZLOTEPRDCOMPL; clearing
            // ZLOTEPRDCOMPL first would leave nothing to match. Only lots with IDMOV IS NULL go,
            // so running the generation again replaces unmoved lots and keeps moved ones.
            command.CommandText = "DELETE FROM TLOTEPRD WHERE CODCOLIGADA=" + globalcoligada + " AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE IDMOV IS NULL AND  CODORDEM=@order AND CODCOLIGADA=" + globalcoligada + " AND IDLOTEORIGEM=@idloteorigem)";
            command.ExecuteNonQuery();

            command.CommandText = "DELETE FROM ZLOTEPRDCOMPL WHERE IDMOV IS NULL AND  CODORDEM=@order AND CODCOLIGADA=" + globalcoligada + " AND IDLOTEORIGEM=@idloteorigem";
            command.ExecuteNonQuery();

            SqlCommand command2 = new SqlCommand("SELECT * FROM VWZALTATOR901 WHERE CODORDEM=@order AND CODCOLIGADA=" + globalcoligada + " AND IDLOTE_BLOCO=@idlotebloco", conn, tr);
            command2.Parameters.AddWithValue("@order", Request.QueryString["order"] ?? "");
            command2.Parameters.AddWithValue("@idlotebloco", DropDownList1.SelectedValue);
            SqlDataReader rdr = command2.ExecuteReader();
            DataTable dt = new DataTable();
            // Loading the whole result into a DataTable releases the reader before the inserts run
            // on the same connection.
            dt.Load(rdr);
            // seqbloco runs across all rows of the block and is not reset for each row. Rows with
            // QTDCHAPAS 2 and 3 give sequences 1 to 5.
            var seqbloco = 1;
            foreach (DataRow item in dt.Rows)
            {

                // One pass per slab in the row; a QTDCHAPAS of zero creates nothing for that row.
                for (var i = 1; i <= System.Convert.ToInt32(item["QTDCHAPAS"]); i++)
                {

                    // One key per slab, used as IDLOTE in all three inserts so the rows stay
                    // linked.
                    string idchapa = dao.NewKey("IDLOTEPRD", globalcoligada, "T").ToString();
                    // Example: BLOCO "B12" and seqbloco 7 give "B12.07". PadLeft only pads, so 100
                    // gives "B12.100".
                    string rg = item["BLOCO"].ToString() + "." + seqbloco.ToString().PadLeft(2, '0');
                    string guid = Guid.NewGuid().ToString();

                    var command1 = new SqlCommand("INSERT INTO TLOTEPRD(CODCOLIGADA, IDLOTE, IDPRD, IDSTATUS, NUMLOTE, RECCREATEDBY, RECCREATEDON, CAMPOLIVRE1, RECMODIFIEDON, RECMODIFIEDBY, DATAFABRICACAO, DATAENTRADA) VALUES(" + globalcoligada + "," + idchapa + "," + item["IDPRD_CHAPA"] + ",1,@rg,@username,GETDATE(),'ZaltaTor - Ordem[' + @order + ']',GETDATE(),@username,GETDATE(),@dataentrada)", conn, tr);
                    command1.Parameters.AddWithValue("@rg", rg);
                    command1.Parameters.AddWithValue("@username", username);
                    command1.Parameters.AddWithValue("@order", order ?? "");
                    // The typed date is parsed with the server culture and sent as yyyyMMdd text.
                    command1.Parameters.AddWithValue("@dataentrada", Convert.ToDateTime(dataentrada.Text).ToString("yyyyMMdd"));
                    var command3 = new SqlCommand("INSERT INTO TLOTEPRDCOMPL(CODCOLIGADA, IDLOTE, RGPURO) VALUES(" + globalcoligada + "," + idchapa + ",@rgpuro)", conn, tr);
                    // RGPURO is the lot code without dots or dashes: "B12.07" becomes "B1207".
                    command3.Parameters.AddWithValue("@rgpuro", rg.Replace(".", "").Replace("-", ""));
                   
                    try
                    {
                        command1.ExecuteNonQuery();
                        command3.ExecuteNonQuery();

                    }
                    catch (Exception f)
                    {
                        // Single quotes in the message become double quotes so they cannot end the
                        // JavaScript string. The rollback drops every slab inserted so far.
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + f.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                        tr.Rollback();
                        conn.Close();
                        return;
                    }

                    // command1 is used again: @rg, @username and @order stay on it, and the
                    // parameters added here serve the ZLOTEPRDCOMPL insert that replaces its text.
                    command1.Parameters.AddWithValue("@codfrente", item["CODFRENTE"].ToString());
                    command1.Parameters.AddWithValue("@codlocalizacao", dpLocal.SelectedValue);
                    command1.Parameters.AddWithValue("@codestrutura", item["CODESTRUTURA"].ToString());
                    command1.Parameters.AddWithValue("@guid", guid);
                    command1.Parameters.AddWithValue("@bloco", item["BLOCO"].ToString());
                    command1.Parameters.AddWithValue("@descricaolote", item["NOMEFANTASIA"].ToString());
                    // IDAPONTAPRODUCAO gets seqbloco, SEQUENCIALCHAPA gets i (the slab's place in
                    // its row) and TIPOPRD is 2. Each number is written as text with its comma
                    // turned into a dot, so "1,25" reaches SQL as 1.25. ESP fills both the gross
                    // and the net thickness.
                    command1.CommandText = "INSERT INTO ZLOTEPRDCOMPL (CODFRENTE, CODLOCALIZACAO, CODESTRUTURA, ULTIMOUSUARIO, GUID, IDAPONTAPRODUCAO,SEQUENCIALCHAPA, TIPOPRD, ULTIMAALTERACAO, NUMBLORIGEM, CODORDEM, CODCOLIGADA, IDLOTE,IDLOTEORIGEM, IDPRD, RGLOTE, DESCRICAOLOTE, USERNAME,COMPRIMENTOBRUTO,ALTURABRUTA, QUANTIDADEBRUTA, ESPESSURABRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA,ESPESSURALIQUIDA, QUANTIDADELIQUIDA) VALUES(@codfrente,@codlocalizacao,@codestrutura,@username,@guid," + seqbloco.ToString() + "," + i.ToString() + ", 2, GETDATE(),@bloco,@order, "+globalcoligada+" ,"+idchapa+","+item["IDLOTE_BLOCO"]+","+item["IDPRD_CHAPA"]+",@rg,@descricaolote,@username," + item["COMPRIMENTOBRUTO"].ToString().Replace(",",".") + "," + item["ALTURABRUTA"].ToString().Replace(",", ".") + "," + item["QUANTIDADEBRUTA"].ToString().Replace(",", ".") + "," + item["ESP"].ToString().Replace(",", ".") + "," + item["COMPRIMENTOLIQUIDO"].ToString().Replace(",", ".") + "," + item["ALTURALIQUIDA"].ToString().Replace(",", ".") + "," + item["ESP"].ToString().Replace(",", ".") + "," + item["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + ")"; 

                    try {
                        command1.ExecuteNonQuery();
                    } catch (Exception f) 
                    { 
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + f.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                        tr.Rollback();
                        conn.Close();
                        return;
                    }
                    

                    seqbloco ++;
                }

            }

            // Commit happens only after every row is inserted. The redirect to the same URL
            // reloads the page, so the grid shows the new lots.
            tr.Commit();
            conn.Close();
            Response.Redirect(Request.Url.ToString());
            } finally { conn.Close(); }

        }

    
        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // The only select parameter of dsBlocos is the order from the query string.
            e.Command.Parameters[0].Value = Request.QueryString["order"];

        }

        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            dsMovEstoque.DataBind();
            // A new bind rebuilds the header row, so the table head section has to be set again
            // afterwards.
            GridView1.DataBind();

            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }

        protected void dsLocal_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Scopes dsLocal by the session company; this throws if the session has expired.
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();

        }

    }
}
