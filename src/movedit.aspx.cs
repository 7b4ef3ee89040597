/*
 * Works on one production order, identified by the "order" query value. It feeds that order into
 * the page's data sources, lets users remove consumption lines and blocks, and can post a stock
 * entry movement to the data-server web service. Page_Load closes the window when the session has
 * no coligada; otherwise it caches the coligada in globalcoligada, which the delete and insert
 * routines read. The Selecting handlers put the order into each data source's first parameter.
 * geranft reads configuration rows, turns the order's negative stock moves into item and lot XML,
 * saves it through the service, and stores the returned movement id in KORDEM.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using Zaltator.classes;
using System.Web.UI.WebControls;
using Zaltator.wstotvs;
using System.Net;
using System.Xml.Serialization;


namespace Zaltator
{
    public partial class movedit : System.Web.UI.Page
    {
        /// <summary>
        /// Filled by Page_Load on each request. It stays "" when Page_Load returns early because
        /// the session lacks a coligada.
        /// </summary>
        private string globalcoligada = "";
        private string globalfilial = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // With no coligada in the session, the browser is told to close the window. The method
            // returns before the grids are bound.
            if (Session["codcoligada"] == null)
            {
                ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);
                return;
            }

            globalcoligada = Session["codcoligada"].ToString();

            // Each grid is bound only when it has no header yet, so the TableSection assignment
            // has a row to mark on both grids.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection
                    = TableRowSection.TableHeader;
            if (GridView2.HeaderRow == null) GridView2.DataBind();
            GridView2.HeaderRow.TableSection
                    = TableRowSection.TableHeader;

        }

        protected void dsConsumo_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Parameters[0] is whatever parameter the data source declares first, and it receives
            // the order from the query string.
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void dsCusto_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // For the blocks source only, an order value of "-1" is replaced by the string "none"
            // before the query runs. Every other value passes through unchanged.
            if(Request.QueryString["order"].ToString()=="-1")
                e.Command.Parameters[0].Value = "none";
            else
                e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void dsMaoObra_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Deletes one consumption row, KATVORDEMMP, whose id comes from the clicked button's
        /// CommandArgument. The warning shows when nothing was deleted; the consumption grid is
        /// refreshed only when a row was deleted.
        /// </summary>
        protected void removeitem(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string ordem = Request.QueryString["order"];
            string id = btn.CommandArgument;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();

            // The row is deleted only if it is not yet effective (EFETIVADO=0) and was not created
            // as 'Ficha'. Rows inserted by gerafichapadrao carry 'Ficha', so this handler never
            // removes them.
            SqlCommand cmddelete = new SqlCommand("DELETE FROM KATVORDEMMP WHERE IDATVORDEMMATERIAPRIMA=@id AND EFETIVADO=0 AND RECCREATEDBY<>'Ficha' " , conn);
            cmddelete.Parameters.AddWithValue("@id", id ?? "");
            int removidos;
            // The finally block closes the connection whether or not the delete throws. An
            // exception still propagates to the caller after the close.
            try { removidos = cmddelete.ExecuteNonQuery(); }
            finally { conn.Close(); }
            if (removidos == 0)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "toastr.warning('Baixas já efetivadas não podem ser excluídas !');", true);
            }
            else
            {
                // Only dsConsumo and UpdatePanel1 are rebound, so other panels keep their current
                // content.
                dsConsumo.DataBind();
                UpdatePanel1.DataBind();
                UpdatePanel1.Update();
            }
            
        }

        /// <summary>
        /// Removes a block, identified by the button's CommandArgument as IDLOTE, from the current
        /// order in ZKITEMMP for the cached coligada.
        /// </summary>
        protected void removebloco(object sender, EventArgs e)
        {
            Button btn = (Button)sender;

            string ordem = Request.QueryString["order"];
            string id = btn.CommandArgument;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            // The subquery limits the delete to orders whose KORDEM STATUS is 0. For an order with
            // any other status, zero rows are affected and the warning below appears.
            SqlCommand cmddelete = new SqlCommand("DELETE FROM ZKITEMMP WHERE IDLOTE=@idlote AND CODORDEM=@codordem and codcoligada=@codcoligada AND CODORDEM IN (SELECT CODORDEM FROM KORDEM(NOLOCK) WHERE STATUS=0 AND CODCOLIGADA=ZKITEMMP.CODCOLIGADA AND CODORDEM=ZKITEMMP.CODORDEM)", conn);
            cmddelete.Parameters.AddWithValue("@idlote", id ?? "");
            cmddelete.Parameters.AddWithValue("@codordem", ordem ?? "");
            cmddelete.Parameters.AddWithValue("@codcoligada", globalcoligada ?? "");
            int removidos;
            try { removidos = cmddelete.ExecuteNonQuery(); }
            finally { conn.Close(); }
            if (removidos == 0)
            {
                // Registering through ScriptManager lets the toast run after the update panel's
                // partial postback.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Blocos só podem ser removidos de Serradas com status CRIADA !').css(\"width\",\"650px\");", true);
            }
            else
            {
                // After a successful delete, only the blocks source and updatepanel10 are
                // refreshed.
                dsBlocos.DataBind();
                updatepanel10.DataBind();
                updatepanel10.Update();
            }
        }

        protected void dsParada_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void concluirserrada(object sender, EventArgs e)
        {
            //recebe ordem
            string ordem = Request.QueryString["order"];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
        }

        /// <summary>
        /// Adds one KITEMORDEM row for each distinct CODESTRUTURA found in ZKITEMMP for the order.
        /// Items are numbered 1, 2, 3 in the order the rows come back. For example, two structures
        /// A and B produce items 1 and 2.
        /// </summary>
        protected void insereitmordem()
        {
            DAO dao = new DAO();
            string user = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            int seq = 1;
            //carrega itens da ordem gerada
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand cmditens = new SqlCommand("SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada GROUP BY CODESTRUTURA", conn);
            cmditens.Parameters.AddWithValue("@codordem", ordem ?? "");
            cmditens.Parameters.AddWithValue("@codcoligada", globalcoligada ?? "");
            SqlDataReader readeritens = cmditens.ExecuteReader();
            DataTable itens = new DataTable();
            // The structures are buffered into a DataTable before the transaction starts, so the
            // loop works from memory.
            itens.Load(readeritens);
            SqlTransaction tr = conn.BeginTransaction();
            foreach (DataRow valueitem in itens.Rows)
            {
                // CODFILIAL is fixed at 1, CODMODELO at 'Base' and TIPOAPONTAMENTO at 4 for every
                // inserted item.
                SqlCommand cmdinsert = new SqlCommand("INSERT INTO KITEMORDEM (CODCOLIGADA, CODFILIAL, CODORDEM, IDITEMORDEM,CODESTRUTURA, CODMODELO, QTDEPERDAEFET, TIPOAPONTAMENTO) VALUES (@codcoligada,1,@codordem,@iditemordem,@codestrutura,'Base',0,4)", conn, tr);
                cmdinsert.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());
                cmdinsert.Parameters.AddWithValue("@codordem", ordem ?? "");
                cmdinsert.Parameters.AddWithValue("@iditemordem", seq);
                cmdinsert.Parameters.AddWithValue("@codestrutura", valueitem["CODESTRUTURA"]);
                try
                {

                    cmdinsert.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // Any failed insert rolls back the ones already made in this transaction,
                    // shows the error as a toast, and leaves without committing.
                    tr.Rollback();
                    conn.Close();
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(e.Message.TrimEnd()) + "')", true);
                    return;
                }
                seq += 1;
            }
            // The commit is reached only when every structure was inserted, so items are added all
            // together or not at all.
            tr.Commit();
            conn.Close();
        }

        /// <summary>
        /// Copies each row of VWZALTATOR902 for the order into KATVORDEMMP as a consumption line
        /// marked 'Ficha'. It then advances the order status and refreshes the consumption grid.
        /// </summary>
        protected void gerafichapadrao()
        {
            DAO dao = new DAO();
            string user = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand preenchematv = new SqlCommand("SELECT * FROM VWZALTATOR902 WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn);
            preenchematv.Parameters.AddWithValue("@codordem", ordem ?? "");
            preenchematv.Parameters.AddWithValue("@codcoligada", globalcoligada ?? "");
            SqlDataReader readeratv = preenchematv.ExecuteReader();
            DataTable atvs = new DataTable();
            atvs.Load(readeratv);
            foreach (DataRow rowatv in atvs.Rows)
            {
                // Each row's new key from dao.NewKey becomes its IDATVORDEMMATERIAPRIMA through
                // the @id parameter.
                string idmat = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0","K").ToString();
                string lote = "";
                // DBNull.ToString() returns "", so a missing or empty IDLOTE turns into the "null"
                // marker. The next parameter line turns that marker into a database NULL.
                if (rowatv["IDLOTE"].ToString() == "") lote = "null"; else lote = rowatv["IDLOTE"].ToString();
                // IDATIVIDADE is the first KATVORDEM activity with the same order, coligada and
                // structure. If no activity matches, the subquery gives NULL.
                SqlCommand cmdinsert = new SqlCommand("INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(@idlote,@qtdunitaria,(SELECT TOP 1 IDATVORDEM FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND CODESTRUTURA=@codestrutura),'Base',0,0,@codestrutura,@id,@codcoligada,1,@codordem,@idproduto,@quantidade,getdate(),'Ficha')", conn);
                cmdinsert.Parameters.AddWithValue("@idlote", lote == "null" ? (object)DBNull.Value : lote);
                // Quantities formatted with a decimal comma are rewritten with a dot and sent as
                // text. For example, "1,5" is sent as "1.5".
                cmdinsert.Parameters.AddWithValue("@qtdunitaria", rowatv["QTDUNITARIA"].ToString().Replace(",", "."));
                cmdinsert.Parameters.AddWithValue("@codordem", ordem ?? "");
                cmdinsert.Parameters.AddWithValue("@codcoligada", globalcoligada ?? "");
                cmdinsert.Parameters.AddWithValue("@codestrutura", rowatv["CODESTRUTURA"]);
                cmdinsert.Parameters.AddWithValue("@id", idmat);
                cmdinsert.Parameters.AddWithValue("@idproduto", rowatv["IDPRODUTO"]);
                cmdinsert.Parameters.AddWithValue("@quantidade", rowatv["TOTALCONSUMO"].ToString().Replace(",", "."));
                cmdinsert.ExecuteNonQuery();
            }
            // STATUS<3 only raises the status: an order at 0 becomes 3, while one already at 3 or
            // above is left as it is.
            SqlCommand cmdupdstatusord = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND STATUS<3", conn);
            cmdupdstatusord.Parameters.AddWithValue("@codordem", ordem ?? "");
            cmdupdstatusord.Parameters.AddWithValue("@codcoligada", globalcoligada ?? "");
            cmdupdstatusord.ExecuteNonQuery();
            conn.Close();
            dsConsumo.DataBind();
            UpdatePanel1.DataBind();
            UpdatePanel1.Update();
        }

        /// <summary>
        /// Builds and saves a stock entry movement for the order. It first reads the movement type
        /// and location from the parameter tables, then aggregates consumed products with their
        /// lots into XML. That XML is merged with the service schema and saved with SaveRecord, and
        /// the new movement id is written to KORDEM.IDMOVNFT. Failures at every stage end with a
        /// toast instead of an exception.
        /// </summary>
        protected void geranft(object sender, EventArgs e)
        {

            string mtvsubprodutivo = "";
            string localprodutivo = "";
            string coligada = Session["codcoligada"].ToString();
            string user = Session["user"].ToString();
            string filial = "1";
            string ordem = Request.QueryString["order"];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // One command object is reused for every query in this method. @codcoligada and
            // @codordem are added once and shared; @idproduto is swapped for each item and @idmov
            // is added only for the final update.
            SqlCommand cmditens = new SqlCommand("", conn);
            cmditens.Parameters.AddWithValue("@codcoligada", coligada);
            cmditens.Parameters.AddWithValue("@codordem", ordem ?? "");
            conn.Open();
            // A missing parameter row makes ExecuteScalar return null, so ToString throws and the
            // catch below shows the parameter warning.
            try
            {
                cmditens.CommandText = "SELECT TOP 1 CODTMVENTRADASUBP FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=@codcoligada";
                mtvsubprodutivo = cmditens.ExecuteScalar().ToString();
                //carrega localestoque produtivo
                cmditens.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND TIPOLOCAL='A' ";
                localprodutivo = cmditens.ExecuteScalar().ToString();
            }
            catch (Exception)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Verifique os parâmetros de tipo de movimento e local de estoque').css('width','500px')", true);
                conn.Close();
                return;
            }

            //carrega itens da ordem gerada
            cmditens.CommandText = "SELECT IDPRODUTO,SUM(ABS(QTDE)) QTDE FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM = @codordem AND CODCOLIGADA =@codcoligada AND QTDE < 0 GROUP BY IDPRODUTO";
            SqlDataReader readeritens = cmditens.ExecuteReader();
            DataTable itens = new DataTable();
            itens.Load(readeritens);
            // Items and lots are built as separate strings, so every TITMMOV precedes every
            // TITMLOTEPRD in the document. They are linked only by NSEQITMMOV.
            string cItem = "";
            string cLote = "";
            int seq = 1;
            //passa itens
            foreach (DataRow rowitem in itens.Rows)
            {
                // seq is written both as NSEQITMMOV and as NUMEROSEQUENCIAL, and the quantity's
                // decimal comma is turned into a dot.
                cItem += "  <TITMMOV>\r\n" +
                        "                              <CODCOLIGADA>" + coligada + "</CODCOLIGADA>\r\n" +
                        "                              <IDMOV>-1</IDMOV>\r\n" +
                        "                              <NSEQITMMOV>" + seq.ToString() + "</NSEQITMMOV>\r\n" +
                        "                              <CODFILIAL>" + filial + "</CODFILIAL>\r\n" +
                        "                              <NUMEROSEQUENCIAL>" + seq.ToString() + "</NUMEROSEQUENCIAL>\r\n" +
                        "                              <IDPRD>" + rowitem["IDPRODUTO"] + "</IDPRD>\r\n" +
                        "                              <QUANTIDADE>" + rowitem["QTDE"].ToString().Replace(",", ".") + "</QUANTIDADE>\r\n" +
                        "                              </TITMMOV>";

                // Lists each negative move for the current product separately, with IDLOTE found
                // in TLOTEPRD by product, lot number and coligada. This is why one item can
                // receive several lot elements.
                cmditens.CommandText = "SELECT IDPRODUTO,ABS(QTDE) QTDE, 1 QTCHAPAS, (SELECT TOP 1 IDLOTE FROM TLOTEPRD(NOLOCK) WHERE IDPRD=KMOVESTOQUE.IDPRODUTO AND  NUMLOTE=KMOVESTOQUE.LOTE AND CODCOLIGADA=KMOVESTOQUE.CODCOLIGADA) IDLOTE FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM = @codordem AND CODCOLIGADA =@codcoligada AND QTDE < 0  AND IDPRODUTO=@idproduto";
                // Removing the previous product's value first keeps exactly one @idproduto on the
                // reused command.
                if (cmditens.Parameters.Contains("@idproduto")) cmditens.Parameters.RemoveAt("@idproduto");
                cmditens.Parameters.AddWithValue("@idproduto", rowitem["IDPRODUTO"]);
                SqlDataReader readeritenslote = cmditens.ExecuteReader();
                DataTable itenslote = new DataTable();
                itenslote.Load(readeritenslote);
                foreach (DataRow rowitemlote in itenslote.Rows)
                {
                    cLote += "<TITMLOTEPRD >\r\n" +
                        "                                <CODCOLIGADA> " + coligada + " </CODCOLIGADA>\r\n" +
                        "                                <IDMOV> -1 </IDMOV>\r\n" +
                        "                                <NSEQITMMOV>" + seq.ToString() + " </NSEQITMMOV>\r\n" +
                        "                                <IDLOTE> " + rowitemlote["IDLOTE"] + " </IDLOTE>\r\n" +
                        "                                <QUANTIDADE2> " + rowitemlote["QTDE"].ToString().Replace(",", ".") + " </QUANTIDADE2>\r\n" +
                        "                               </TITMLOTEPRD > ";
                }
                // seq advances only after the product's lots are appended. A first product with
                // two lots therefore yields one TITMMOV and two TITMLOTEPRD, all with sequence 1.
                seq += 1;
            }

            // Emission, exit and movement dates are all today in yyyy-MM-dd form. The order is
            // XML-escaped with SecurityElement.Escape before it goes into CAMPOLIVRE1.
            string cMovXml = "\r\n" +
                         "                         <MovMovimento>\r\n" +
            "                          <Context>\r\n" +
            "                          <CodColigada>" + coligada + "</CodColigada>\r\n" +
            "                          <CodUsuario>" + user + "</CodUsuario>\r\n" +
            "                          <CodSistema>T</CodSistema>\r\n" +
            "                          </Context>\r\n" +
                         "                          <TMOV>\r\n" +
                         "                            <CODCOLIGADA>" + coligada + "</CODCOLIGADA>\r\n" +
                         "                            <IDMOV>-1</IDMOV>\r\n" +
                         "                            <CODFILIAL>" + filial + "</CODFILIAL>\r\n" +
                         "                            <CODLOC>" + localprodutivo + "</CODLOC>\r\n" +
                         "                            <CODTMV>" + mtvsubprodutivo + "</CODTMV>\r\n" +
                         "                            <TIPO>P</TIPO>\r\n" +
                         "                            <STATUS>A</STATUS>\r\n" +
                         "                            <DATAEMISSAO>" + DateTime.Today.ToString("yyyy-MM-dd") + "</DATAEMISSAO>\r\n" +
                         "                            <DATASAIDA>" + DateTime.Today.ToString("yyyy-MM-dd") + "</DATASAIDA>\r\n" +
                         "                            <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>\r\n" +
                         "                            <DATAMOVIMENTO>" + DateTime.Today.ToString("yyyy-MM-dd") + "</DATAMOVIMENTO>\r\n" +
                         "                            <FLAGPROCESSADO>0</FLAGPROCESSADO>\r\n" +
                         "                            <STSEMAIL>0</STSEMAIL>\r\n" +
                         "                            <INTEGRADOAUTOMACAO>101</INTEGRADOAUTOMACAO>\r\n" +
                         "                            <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>\r\n" +
                         "                            <CAMPOLIVRE1>" + System.Security.SecurityElement.Escape(ordem) + "</CAMPOLIVRE1>\r\n" +
                         "                          </TMOV>" + cItem +cLote+
                         "<TMOVCOMPL>\r\n" +
                         "                            <CODCOLIGADA>" + coligada + "</CODCOLIGADA>\r\n" +
                         "                            <IDMOV>-1</IDMOV>\r\n" +
                         "                          </TMOVCOMPL>\r\n" +
                         "  \r\n" +
               "               </MovMovimento>";

            try
            {
                Zaltator.wstotvs.RM_IwsDataServer wsTotvs = new Zaltator.wstotvs.RM_IwsDataServer();
                // The endpoint is the urlwstotvs app setting plus the fixed
                // /wsDataServer/IwsDataServer path. The credentials come from the userwstotvs and
                // senhawstotvs settings and are sent with the first request.
                wsTotvs.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                wsTotvs.PreAuthenticate = true;
                wsTotvs.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
                string xml = "";
                try
                {
                    // The schema text returned here becomes the start of the document that is
                    // saved.
                    xml = wsTotvs.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + coligada + ";CODSISTEMA=T;CODUSUARIO=" + user);
                }
                catch (Exception ex)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px')", true);
                    // Returning inside the outer try still runs its finally block, which closes
                    // the connection.
                    return;
                }
                // Stripping the schema's closing tag and the built document's opening tag merges
                // the two into one MovMovimento element. That element is closed by the closing tag
                // that cMovXml still holds.
                cMovXml = xml.Replace("</MovMovimento>", "") + cMovXml.Replace("<MovMovimento>", "");

                string retorno = "";
                try
                {
                    retorno = wsTotvs.SaveRecord("MovMovimentoTBCData", cMovXml, "CODCOLIGADA=" + coligada + ";CODSISTEMA=T;CODUSUARIO=" + user);
                }
                catch (Exception ex)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px')", true);
                    return;
                }

                // A reply longer than 11 characters is treated as an error text and shown up to
                // any "===" marker. A short reply such as "1;12345" (7 characters) counts as
                // success.
                if (retorno.Length > 11)
                {
                    int fimerro = retorno.IndexOf("===");
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText((fimerro >= 0 ? retorno.Substring(0, fimerro) : retorno).TrimEnd()) + "').css('width','600px')", true);
                    return;
                }

                //atualiza kordem
                string idmov = retorno.Replace(Session["codcoligada"].ToString() + ";", "");
                cmditens.CommandText = "UPDATE KORDEM SET IDMOVNFT=@idmov WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
                cmditens.Parameters.AddWithValue("@idmov", idmov);
                cmditens.ExecuteNonQuery();

                conn.Close();
                // Reloading the same URL, query string included, shows the order with its new
                // movement id.
                Response.Redirect(Request.Url.ToString());
            }
            catch (Exception erro)
            {
                conn.Close();
                // Only the part of the message before "===" is shown in the toast.
                int fimerro = erro.Message.IndexOf("===");
                string mensagem = fimerro >= 0 ? erro.Message.Substring(0, fimerro) : erro.Message;
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(mensagem.TrimEnd()) + "')", true);
            }
            finally { conn.Close(); }

        }
        /// <summary>
        /// Encodes the text for HTML and then for a JavaScript string. The message ends up shown as
        /// literal characters in the toast and cannot end the quoted literal it is placed in.
        /// </summary>
        private static string ToastText(string message)
        {
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(message));
        }
        /// <summary>
        /// These DataBinding handlers are empty, so rebinding UpdatePanel1 or updatepanel10 adds no
        /// server-side work.
        /// </summary>
        protected void UpdatePanel1_DataBinding(object sender, EventArgs e)
        {

        }

        protected void updatepanel10_DataBinding(object sender, EventArgs e)
        {

        }
    }
}
