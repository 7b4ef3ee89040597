/*
 * Posts stock movements for a production order to an external data server and records them in
 * local tables. Page_Load uses the service and source query values to pick the page title, the
 * button text and the select queries that list pending rows. The button handler callws then routes
 * the click to an entry routine or to the two withdrawal routines. Each routine reads pending
 * rows, builds item and lot XML, appends it to the MovMovimentoTBCData schema fetched from the web
 * service and calls SaveRecord. A short result is taken as the new movement id, which marks the
 * source rows as done and usually feeds atualizamovestoque. The company code read from session in
 * Page_Load reaches every handler through a field.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Zaltator.classes;
using Zaltator.wstotvs;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Security;
using System.Web;
using System.Xml;

namespace Zaltator
{
    public partial class movestoque : System.Web.UI.Page
    {
        /// <summary>
        /// Set by the two entry routines to the context block wrapped in a Movimento element, just
        /// before they request the schema.
        /// </summary>
        private String xmlpuro = "";
        /// <summary>
        /// The default "1" is replaced in Page_Load on every request, and Page_Load runs before the
        /// button event, so the handlers always see the session value.
        /// </summary>
        String codcoligada = "1";
        protected void Page_Load(object sender, EventArgs e)
        {
            // If the session has no company code, ToString throws here and no handler runs.
            codcoligada = Session["codcoligada"].ToString();
            // Binding first creates HeaderRow, so its section can be set on the next line. This
            // makes the header render inside a thead element.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
            // The second grid shows a per-block summary and is visible only for entries whose
            // source is Serrada or Tiras. Every other combination hides it.
            if (((Request.QueryString["service"] == "in") && ((Request.QueryString["source"] == "Serrada") || (Request.QueryString["source"] == "Tiras"))))
            {
                GridView2.Visible = true;
            }
            else
            {
                GridView2.Visible = false;
            }
            // For a withdrawal, only the title and button text change here, and the data source
            // keeps its existing select command. For example, source=Recortados with order=123
            // gives the title "Recortados 123 - Entrada de Estoque".
            if (Request.QueryString["service"] == "out")
            {
                Title = Request.QueryString["source"] + " " + Request.QueryString["order"] + " - Baixa de Estoque";
                btnentraestoque.Text = "Efetivar Baixa";             
            }
            else
            {
                // The branches below run on every request, postbacks included, so each one
                // reassigns SelectCommand before binding. The @CODORDEM value comes from
                // dsMovEstoque_Selecting.
                if ((Request.QueryString["service"] == "in") && (Request.QueryString["source"] == "Recortados"))
                {
                    Title = Request.QueryString["source"] + " " + Request.QueryString["order"] + " - Entrada de Estoque";
                    // Lists kit items whose NUMEROLOTE has no KMOVESTOQUE row for this order yet,
                    // with area computed as QTDUND*(COMPRIMENTO*ALTURA) rounded to 3 places. For
                    // example, 4 units of 2.5 by 1.2 give 12.000. After a successful entry,
                    // atualizamovestoque writes the lot number into KMOVESTOQUE.LOTE, so those
                    // items drop out of this list.
                    dsMovEstoque.SelectCommand = "SELECT A.IDPRD IDPRODUTO,NULL DATAAPONTAMENTO, CODIGOPRD, NOMEFANTASIA+' - Lote: '+NUMEROLOTE+' ( '+cast(QTDUND as varchar)+' Unidades )' NOMEFANTASIA, CODUNDCONTROLE, ROUND(a.QTDUND*(a.COMPRIMENTO*a.ALTURA),3) QUANTIDADE FROM ZKITEMPA A(NOLOCK), TPRD B(NOLOCK) WHERE B.IDPRD=A.IDPRD AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.CODORDEM=@CODORDEM AND NUMEROLOTE NOT IN (SELECT LOTE FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA=A.CODCOLIGADA AND CODORDEM=A.CODORDEM) AND  A.CODCOLIGADA=" + codcoligada;
                    dsMovEstoque.DataBind();
                    GridView1.DataBind();
                    btnentraestoque.Text = "Efetivar Entrada";
                } else if ((Request.QueryString["service"] == "in") && (Request.QueryString["source"] == "Serrada"))
                {
                    // Summary for GridView2: ZLOTEPRDCOMPL rows not yet linked to a movement
                    // (IDMOV IS NULL), grouped by NUMBLORIGEM and product. The query counts lots
                    // as the sheet count and sums QUANTIDADELIQUIDA.
                    dsMovEstoque2.SelectCommand = "SELECT A.IDPRD IDPRODUTO,NULL DATAAPONTAMENTO, CODIGOPRD, 'Bloco: '+NUMBLORIGEM+' - '+DESCRICAOLOTE+' - Qtd.Chapas: '+CAST(COUNT(IDLOTE) AS VARCHAR) NOMEFANTASIA, MIN(CODUNDCONTROLE) CODUNDCONTROLE, SUM(QUANTIDADELIQUIDA) QUANTIDADE FROM ZLOTEPRDCOMPL A(NOLOCK), TPRD B(NOLOCK) WHERE B.IDPRD=A.IDPRD AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.CODORDEM=@CODORDEM AND IDMOV IS NULL AND  A.CODCOLIGADA=" + codcoligada + " GROUP BY NUMBLORIGEM, A.IDPRD,CODIGOPRD, DESCRICAOLOTE ORDER BY NUMBLORIGEM";
                    dsMovEstoque.DataBind();
                    GridView2.DataBind();
                    Title = Request.QueryString["source"] + " " + Request.QueryString["order"] + " - Entrada das Chapas Sintéticas no Estoque";
                    // Detail for GridView1: one line per unlinked lot of the order, labelled with
                    // RGLOTE and the product name. callwsentrada later sets IDMOV on these rows,
                    // which removes them from this list.
                    dsMovEstoque.SelectCommand = "SELECT A.IDPRD IDPRODUTO,NULL DATAAPONTAMENTO, CODIGOPRD, RGLOTE+' - '+NOMEFANTASIA NOMEFANTASIA, CODUNDCONTROLE, QUANTIDADELIQUIDA QUANTIDADE FROM ZLOTEPRDCOMPL A(NOLOCK), TPRD B(NOLOCK) WHERE B.IDPRD=A.IDPRD AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.CODORDEM=@CODORDEM AND IDMOV IS NULL AND  A.CODCOLIGADA="+codcoligada;
                    dsMovEstoque.DataBind();
                    GridView1.DataBind();
                    btnentraestoque.Text = "Efetivar Entrada";

                } else if ((Request.QueryString["service"] == "in") && (Request.QueryString["source"] == "Tiras"))
                {
                    // Same grouping as the Serrada summary, but with no ORDER BY and with
                    // NUMBLORIGEM shown without the "Bloco:" prefix.
                    dsMovEstoque2.SelectCommand = "SELECT A.IDPRD IDPRODUTO, NULL DATAAPONTAMENTO, CODIGOPRD, NUMBLORIGEM+' - '+DESCRICAOLOTE+' - Qtd.Chapas: '+CAST(COUNT(IDLOTE) AS VARCHAR) NOMEFANTASIA, MIN(CODUNDCONTROLE) CODUNDCONTROLE, SUM(QUANTIDADELIQUIDA) QUANTIDADE FROM ZLOTEPRDCOMPL A(NOLOCK), TPRD B(NOLOCK) WHERE B.IDPRD=A.IDPRD AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.CODORDEM=@CODORDEM AND IDMOV IS NULL AND  A.CODCOLIGADA=" + codcoligada + " GROUP BY NUMBLORIGEM, A.IDPRD,CODIGOPRD, DESCRICAOLOTE ";
                    dsMovEstoque.DataBind();
                    GridView2.DataBind();
                    Title = Request.QueryString["source"] + " " + Request.QueryString["order"] + " - Entrada no Estoque";
                    // Detail lines also show net length and height, each cut to its first 5
                    // characters after the cast. The rows are ordered by RGLOTE.
                    dsMovEstoque.SelectCommand = "SELECT A.IDPRD IDPRODUTO,NULL DATAAPONTAMENTO, CODIGOPRD, RGLOTE+' - '+NOMEFANTASIA+'  |  Comprimento: '+LEFT(CAST(COMPRIMENTOLIQUIDO AS VARCHAR),5)+' -  Altura: '+LEFT(CAST(ALTURALIQUIDA AS VARCHAR),5)   NOMEFANTASIA, CODUNDCONTROLE, QUANTIDADELIQUIDA QUANTIDADE FROM ZLOTEPRDCOMPL A(NOLOCK), TPRD B(NOLOCK) WHERE B.IDPRD=A.IDPRD AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.CODORDEM=@CODORDEM AND IDMOV IS NULL AND  A.CODCOLIGADA=" + codcoligada+" ORDER BY RGLOTE";
                    dsMovEstoque.DataBind();
                    GridView1.DataBind();
                    btnentraestoque.Text = "Efetivar Entrada";
                }
                else if ((Request.QueryString["service"] == "in") && (Request.QueryString["source"] == "Sinteticos"))
                {
                    Title = Request.QueryString["source"] + " " + Request.QueryString["order"] + " - Entrada das Chapas Sintéticas no Estoque";
                    // Sinteticos uses the plain per-lot detail query and no summary grid, because
                    // GridView2 stays hidden for this source.
                    dsMovEstoque.SelectCommand = "SELECT A.IDPRD IDPRODUTO,NULL DATAAPONTAMENTO, CODIGOPRD, RGLOTE+' - '+NOMEFANTASIA NOMEFANTASIA, CODUNDCONTROLE, QUANTIDADELIQUIDA QUANTIDADE FROM ZLOTEPRDCOMPL A(NOLOCK), TPRD B(NOLOCK) WHERE B.IDPRD=A.IDPRD AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.CODORDEM=@CODORDEM AND IDMOV IS NULL AND  A.CODCOLIGADA=" + codcoligada;
                    dsMovEstoque.DataBind();
                    GridView1.DataBind();
                    btnentraestoque.Text = "Efetivar Entrada";

                }
            }
        }

        /// <summary>
        /// Makes exception text usable inside the toastr('...') calls built below. HTML-encoding
        /// first makes markup in the message show as text. JavaScript-escaping then keeps quotes
        /// and line breaks from ending the single-quoted literal.
        /// </summary>
        private static string ToastText(string message)
        {
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(message));
        }

        /// <summary>
        /// Both branches assign the same value, so the order number from the query string always
        /// goes into the first select parameter, whatever the service is.
        /// </summary>
        protected void dsMovEstoque_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            if (Request.QueryString["service"] == "in")
            {
                e.Command.Parameters[0].Value = Request.QueryString["order"];
            }
            else
            {
                e.Command.Parameters[0].Value = Request.QueryString["order"];
            }
        }


        /// <summary>
        /// Button handler. It needs a movement date and then chooses between one entry routine or
        /// the two withdrawal routines, based on the query string.
        /// </summary>
        protected void callws(Object sender, EventArgs e)
        {
            // Every posting routine converts this text with Convert.ToDateTime, so an empty box is
            // rejected here before any database or service work starts.
            if (dataentrada.Text == "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('Informe a Data de Movimentação !')", true);
                return;
            }

            // Any service value other than "in", including a missing one, is treated as a
            // withdrawal.
            if (Request.QueryString["service"] == "in")
            {
                // Serrada, Tiras and Sinteticos post lots that already exist in ZLOTEPRDCOMPL.
                // Every other entry source, including Recortados and a missing source, goes to the
                // routine that first creates lots from kit items.
                if ((Request.QueryString["source"] == "Serrada") || (Request.QueryString["source"] == "Tiras") || (Request.QueryString["source"] == "Sinteticos"))
                    callwsentrada();
                else
                    callwsentradarecortados();
            } else
            {
                // The raw-material withdrawal handles service and SaveRecord errors itself. This
                // catch only sees what is thrown before that, such as a missing location or type
                // parameter. In that case the insumo step is skipped.
                try
                {
                    callwsbaixamp();
                } catch (Exception ex)
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('Baixa Matéria-Prima: <br>"+ToastText(ex.Message.TrimEnd())+"').css('width','600px')", true);
                    return;
                }
                // Runs after the raw-material step even when that step found nothing or showed its
                // own error toast. Its missing-location exception ends up here.
                try
                {
                    callwsbaixainsumo();
                }
                catch (Exception ex)
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('Baixa de Insumos: <br>" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px')", true);
                }
            }
        }

        /// <summary>
        /// Withdraws the order's pending raw-material lines that carry a lot (KATVORDEMMP with
        /// EFETIVADO=0 and a non-null IDLOTE) from the first TIPOLOCAL 'A' location of branch 1. On
        /// success it updates lot status, marks the lines as done and logs them in KMovestoque.
        /// </summary>
        protected void callwsbaixamp()
        {
            DAO d = new DAO();
            string usuario = Session["user"].ToString();
            string codord = Request.QueryString["order"];
            string itemmov = "";
            string movmp = "";
            // Item sequence numbers start at 1. Each TITMLOTEPRD reuses the sequence of the
            // TITMMOV written in the same pass, which ties a lot to its item. For example, three
            // rows give items 1, 2, 3 and lots 1, 2, 3.
            int nsequencial = 1;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // The @CODORDEM parameter added below stays on cmd1, so the later UPDATE of
            // KATVORDEMMP through cmd1 reuses it.
            SqlCommand cmd1 = new SqlCommand("SELECT IDPRODUTO IDPRD, IDLOTE, QUANTIDADE QUANTIDADELIQUIDA FROM KATVORDEMMP(NOLOCK)  WHERE  CODORDEM=@CODORDEM AND EFETIVADO=0 AND IDLOTE IS NOT NULL AND CODCOLIGADA=" + codcoligada, conn);
            cmd1.Parameters.AddWithValue("@CODORDEM", codord ?? "");
            conn.Open();
            SqlDataReader dr1 = cmd1.ExecuteReader();
            DataTable tblproduto1 = new DataTable();
            tblproduto1.Load(dr1);
            // With nothing pending, the method returns quietly, and callws still goes on to the
            // insumo withdrawal.
            if (tblproduto1.Rows.Count == 0) { conn.Close(); return; }
            // If no location matches, ExecuteScalar returns null and ToString throws, which callws
            // reports as a raw-material error.
            cmd1.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND TIPOLOCAL='A' AND  CODFILIAL=1";
            String codlocal = cmd1.ExecuteScalar().ToString();
            foreach (DataRow dr in tblproduto1.Rows)
            {
                // The quantity is the KATVORDEMMP QUANTIDADE. Commas become dots so a value like
                // "12,5" is written as 12.5 in the XML. IDMOV -1 appears on every element of the
                // new movement.
                itemmov = itemmov + @"<TITMMOV>   
                               <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <CODFILIAL>1</CODFILIAL>      
                               <CODLOC>" + codlocal + @"</CODLOC>       
                               <NSEQITMMOV>" + nsequencial.ToString() + @"</NSEQITMMOV>
                               <NUMEROSEQUENCIAL>" + nsequencial.ToString() + @"</NUMEROSEQUENCIAL>
                               <IDPRD>" + dr["IDPRD"] + @"</IDPRD>          
                               <QUANTIDADE>" + dr["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + @"</QUANTIDADE> 
                             </TITMMOV>";
                // Lot elements carry the same quantity in QUANTIDADE2 and the item's NSEQITMMOV.
                if (dr["IDLOTE"].ToString()!="")
                {
                    movmp = movmp + @"<TITMLOTEPRD>   
                               <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <NSEQITMMOV>" + nsequencial.ToString() + @"</NSEQITMMOV>
                               <IDLOTE>" + dr["IDLOTE"] + @"</IDLOTE>          
                               <QUANTIDADE2>" + dr["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + @"</QUANTIDADE2> 
                             </TITMLOTEPRD>";
                }
                // Incremented after both elements are built, so the item and its lot share one
                // number.
                nsequencial++;
            }





            // Service proxy set up from appSettings. The URL is the configured base plus the
            // data-server path, with preemptive basic credentials.
            wstotvs.RM_IwsDataServer wstotvs = new wstotvs.RM_IwsDataServer();
            wstotvs.Url = ConfigurationManager.AppSettings.Get("urlwstotvs") + "/wsDataServer/IwsDataServer";
            wstotvs.PreAuthenticate = true;
            // The user name and password come from the same appSettings section as the URL.
            wstotvs.Credentials = new NetworkCredential(ConfigurationManager.AppSettings.Get("userwstotvs"), ConfigurationManager.AppSettings.Get("senhawstotvs"));
            string xml;
            string esquema = "";
            // The withdrawal uses the company's CODTMVSAIDA movement type. A missing parameter row
            // makes ToString throw before the service is called.
            cmd1.CommandText = "SELECT TOP 1 CODTMVSAIDA FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
            String codtmv = cmd1.ExecuteScalar().ToString();
            // Holds the Context header, the TMOV header and all items and lots, and ends with the
            // closing MovMovimento tag but has no opening one. The date box value is written as
            // yyyy-MM-dd for both dates, and the order code is XML-escaped into CAMPOLIVRE1.
            String context = @"<Context>
                  <CodColigada>" + codcoligada + @"</CodColigada>
                  <CodUsuario>" + usuario + @"</CodUsuario>
                  <CodSistema>T</CodSistema>
                  </Context>
                  <TMOV>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                    <CODFILIAL>1</CODFILIAL>
                    <CODLOC>"+codlocal+@"</CODLOC>
                    <CODTMV>"+codtmv+@"</CODTMV>
                    <TIPO>P</TIPO>
                    <STATUS>N</STATUS>
                    <DATAEMISSAO>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                    <DATASAIDA>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd")+ @"</DATASAIDA>
                    <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                    <FLAGPROCESSADO>0</FLAGPROCESSADO>
                    <STSEMAIL>0</STSEMAIL>
                    <INTEGRADOAUTOMACAO>0</INTEGRADOAUTOMACAO>
                    <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                    <OBSERVACAO></OBSERVACAO>
                    <CAMPOLIVRE1>" + SecurityElement.Escape(codord) + @"</CAMPOLIVRE1>
                  </TMOV>
                  " + itemmov + movmp + @"
                 <TMOVCOMPL>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                  </TMOVCOMPL>
               </MovMovimento>";
            // Log file name: slashes in the order code become "@", and GetFileName drops anything
            // before a backslash, so the file stays in the Logs folder. The name ends with a
            // ddMMyyyy_HHmmss timestamp and the user.
            string nomearquivo = System.AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\BaixaOP_" + System.IO.Path.GetFileName(codord.Replace("/", "@")) + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + "_" + usuario + ".xml";
            XmlDocument xmllog = new XmlDocument();
            // With no resolver, the logged XML is parsed without fetching external resources.
            xmllog.XmlResolver = null;
            // Adding the opening tag makes context a complete document, so LoadXml accepts it. A
            // parse error here is not caught in this method.
            xmllog.LoadXml("<MovMovimento>" + context);
            xmllog.Save(nomearquivo);


            try
            {
                // A schema failure shows its message and stops before anything is saved or marked.
                esquema = wstotvs.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
            } catch (Exception ex)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px')", true);
                conn.Close();
                return;
            }




            // Drops the schema's closing tag and appends context, whose own closing tag closes the
            // schema's root. The Replace on context finds nothing, because context has no opening
            // tag.
            xml = esquema.Replace("</MovMovimento>", "") + context.Replace("<MovMovimento>", "");
            try
            {

                String result = wstotvs.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                // A result longer than 11 characters is treated as an error and cut at the first
                // "===". If that marker is missing, Substring throws and the catch shows that
                // exception's message instead.
                if (result.Length > 11)
                {
                    throw new Exception("Erro " + result.Substring(0, result.IndexOf("===")));
                }
                // A short result is read as "<coligada>;<id>". For example, "1;56789" gives idmov
                // "56789".
                string idmov = result.Replace(codcoligada + ";", "");

                // Looks up the status to give the withdrawn lots for this movement type. With no
                // ZPARAMTMV row, idstatus is null and ToString throws into the catch, after the
                // movement has already been saved.
                SqlCommand cmd = new SqlCommand("SELECT TOP 1 IDSTATUS FROM ZPARAMTMV(NOLOCK) WHERE CODTMV='" + codtmv + "' AND CODCOLIGADA=" + codcoligada, conn);
                object idstatus = cmd.ExecuteScalar();
                // Updates every lot that the new movement's TITMLOTEPRD rows reference, so only
                // lots sent in this call change.
                SqlCommand cmd2 = new SqlCommand(@"UPDATE TLOTEPRD
                                    SET IDSTATUS=" + idstatus.ToString() + ",RECMODIFIEDBY=@USUARIO,RECMODIFIEDON=GETDATE()     WHERE IDLOTE IN(SELECT IDLOTE FROM TITMLOTEPRD(NOLOCK) WHERE IDMOV=" + idmov + " AND CODCOLIGADA=" + codcoligada + ")", conn);
                cmd2.Parameters.AddWithValue("@USUARIO", usuario);
                cmd2.ExecuteNonQuery();
                // Marks the order's lot lines as done, which keeps them out of the next
                // withdrawal. Lines without a lot are left for callwsbaixainsumo.
                cmd1.CommandText = "UPDATE KATVORDEMMP SET EFETIVADO=1  WHERE IDLOTE IS NOT NULL AND  CODORDEM=@CODORDEM AND CODCOLIGADA=" + codcoligada;
                cmd1.ExecuteNonQuery();
                conn.Close();
                // Called after the connection is closed, because atualizamovestoque opens its own
                // context.
                atualizamovestoque(idmov,codtmv);
                // Passing false lets the request continue, so callws still runs the insumo
                // withdrawal afterwards.
                Response.Redirect(Request.Url.ToString(), false);

            }
            catch (Exception ex)
            {                
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('"+ToastText(ex.Message.TrimEnd())+"').css('width','500px')", true);
            }
            finally { conn.Close(); }


        }

        /// <summary>
        /// Withdraws the order's pending lines that have no lot and whose product is TIPO 'P', from
        /// the first TIPOLOCAL 'M' location of branch 1. It then records the movement in ZPRODMOV
        /// with type 'B' and marks those lines as done. It sends no lot elements and writes no
        /// KMovestoque rows.
        /// </summary>
        protected void callwsbaixainsumo()
        {
            DAO d = new DAO();
            string usuario = Session["user"].ToString();
            // Reads the company code into a local that hides the field. The value comes from the
            // same session key Page_Load uses.
            string codcoligada = Session["codcoligada"].ToString();
            string codord = Request.QueryString["order"];
            string itemmov = "";
            int nsequencial = 1;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // Only lines with no lot and a product of TIPO 'P' are taken. The same filters
            // reappear in the UPDATE that marks them done.
            SqlCommand cmd1 = new SqlCommand(@"SELECT A.IDPRODUTO IDPRD,  A.QUANTIDADE QUANTIDADELIQUIDA, A.IDATVMPRELAC FROM KATVORDEMMP A(NOLOCK) 
  JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA AND TPRD.TIPO='P'
WHERE  A.CODORDEM=@CODORDEM AND A.EFETIVADO=0 AND A.IDLOTE IS NULL AND A.CODCOLIGADA=" + codcoligada, conn);
            cmd1.Parameters.AddWithValue("@CODORDEM", codord ?? "");
            conn.Open();
            SqlDataReader dr1 = cmd1.ExecuteReader();
            DataTable tblproduto1 = new DataTable();
            tblproduto1.Load(dr1);
            if (tblproduto1.Rows.Count == 0) { conn.Close(); return; }
            // Casting instead of calling ToString turns a missing row into null, which the next
            // check catches.
            cmd1.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND TIPOLOCAL='M' AND CODFILIAL=1";
            String codlocal =(String) cmd1.ExecuteScalar();
            // Thrown outside any try here, so the message reaches callws and shows there as a
            // Baixa de Insumos warning.
            if (codlocal=="" || codlocal==null)
            {
                throw new Exception("Parâmetro de Local de Estoque não encontrado !");

            }
            foreach (DataRow dr in tblproduto1.Rows)
            {
                itemmov = itemmov + @"<TITMMOV>   
                               <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <CODFILIAL>1</CODFILIAL>      
                               <CODLOC>" + codlocal + @"</CODLOC>       
                               <NSEQITMMOV>" + nsequencial.ToString() + @"</NSEQITMMOV>
                               <NUMEROSEQUENCIAL>" + nsequencial.ToString() + @"</NUMEROSEQUENCIAL>
                               <IDPRD>" + dr["IDPRD"] + @"</IDPRD>          
                               <QUANTIDADE>" + dr["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + @"</QUANTIDADE> 
                             </TITMMOV>";
                nsequencial++;
            }

            wstotvs.RM_IwsDataServer wstotvs = new wstotvs.RM_IwsDataServer();
            wstotvs.Url = ConfigurationManager.AppSettings.Get("urlwstotvs") + "/wsDataServer/IwsDataServer";
            wstotvs.PreAuthenticate = true;
            wstotvs.Credentials = new NetworkCredential(ConfigurationManager.AppSettings.Get("userwstotvs"), ConfigurationManager.AppSettings.Get("senhawstotvs"));
            string xml;
            string esquema = "";
            // Uses the reserve-transfer type when it is set and falls back to CODTMVSAIDA when it
            // is NULL.
            cmd1.CommandText = "SELECT TOP 1 COALESCE(CODTMVTRANSFESTQRESERVA, CODTMVSAIDA) FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
            String codtmv = cmd1.ExecuteScalar().ToString();
            String context = @"<Context>
                  <CodColigada>" + codcoligada + @"</CodColigada>
                  <CodUsuario>" + usuario + @"</CodUsuario>
                  <CodSistema>T</CodSistema>
                  </Context>
                  <TMOV>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                    <CODFILIAL>1</CODFILIAL>
                    <CODLOC>" + codlocal + @"</CODLOC>
                    <CODTMV>" + codtmv + @"</CODTMV>
                    <TIPO>P</TIPO>
                    <STATUS>N</STATUS>
                    <DATAEMISSAO>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                    <DATASAIDA>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd") + @"</DATASAIDA>
                    <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                    <FLAGPROCESSADO>0</FLAGPROCESSADO>
                    <STSEMAIL>0</STSEMAIL>
                    <INTEGRADOAUTOMACAO>0</INTEGRADOAUTOMACAO>
                    <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                    <OBSERVACAO></OBSERVACAO>
                    <CAMPOLIVRE1>" + SecurityElement.Escape(codord) + @"</CAMPOLIVRE1>
                  </TMOV>
                  " + itemmov + @"
                 <TMOVCOMPL>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                  </TMOVCOMPL>
               </MovMovimento>";




            try
            {
                // The schema request and the log share one try, so a failure in either shows a
                // toast and cancels the posting.
                esquema = wstotvs.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                // Same naming rule as the raw-material log, with a different prefix.
                string nomearquivo = System.AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\BaixaInsumoOP_" + System.IO.Path.GetFileName(codord.Replace("/", "@")) + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + "_" + usuario + ".xml";
                XmlDocument xmllog = new XmlDocument();
                xmllog.XmlResolver = null;
                // Unlike the raw-material log, this one stores the schema merged with context,
                // which is exactly the payload sent below.
                xmllog.LoadXml(esquema.Replace("</MovMovimento>", "") + context.Replace("<MovMovimento>", ""));
                xmllog.Save(nomearquivo);
            }
            catch (Exception ex)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + ToastText(ex.Message) + "').css('width','600px')", true);
                conn.Close();
                return;
            }

            xml = esquema.Replace("</MovMovimento>", "") + context.Replace("<MovMovimento>", "");
            try
            {

                String result = wstotvs.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                // Uses the same 11-character threshold and "===" cut as the raw-material
                // withdrawal.
                if (result.Length > 11)
                {
                    throw new Exception("Erro " + result.Substring(0, result.IndexOf("===")));
                }

                string idmov = result.Replace(codcoligada + ";", "");
                // Records which movement withdrew materials for the order. DATAMOV is the chosen
                // date written as yyyyMMdd, and the type is 'B'.
                SqlCommand cmd = new SqlCommand("INSERT INTO ZPRODMOV(DATAMOV, CODCOLIGADA, CODORDEM, IDMOV, TIPO, RECCREATEDBY, RECCREATEDON) VALUES('" + Convert.ToDateTime(dataentrada.Text).ToString("yyyyMMdd") + "'," + codcoligada + ",@CODORDEM," + idmov + ",'B',@USUARIO,GETDATE())", conn);
                cmd.Parameters.AddWithValue("@CODORDEM", codord ?? "");
                cmd.Parameters.AddWithValue("@USUARIO", usuario);
                cmd.ExecuteNonQuery();
                // Marks as done only lines still at EFETIVADO=0 that match the same no-lot, TIPO
                // 'P' filter used to build the items.
                cmd.CommandText = "UPDATE KATVORDEMMP SET EFETIVADO=1 WHERE EFETIVADO=0 AND IDLOTE IS NULL AND CODORDEM=@CODORDEM AND CODCOLIGADA=" + codcoligada + " AND IDPRODUTO IN (SELECT IDPRD FROM TPRD(NOLOCK) WHERE TIPO='P' AND CODCOLIGADA=" + codcoligada + ")";
                cmd.ExecuteNonQuery();
                // This success toast uses the same script key as the other toasts, so it replaces
                // any earlier toast registered in this request.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.success('Baixa Efetuada com Sucesso ');", true);

            }
            catch (Exception ex)
            {
                // Line breaks are removed from the message before encoding, and the toast gets the
                // title 'Atenção'.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + ToastText(ex.Message.Replace("\n","").Replace("\r","")) + "','Atenção').css('width','600px');", true);
            }
            finally { conn.Close(); }
        }

        /// <summary>
        /// Turns the order's kit items that still have IDLOTE = -1 into lots. For each item it
        /// inserts a TLOTEPRD row and a ZLOTEPRDCOMPL row, then writes the new lot id back to the
        /// item. It returns false after showing a toast if either insert fails.
        /// </summary>
        protected bool geralotes()
        {
            DAO d = new DAO();
            string usuario = Session["user"].ToString();
            string codord = Request.QueryString["order"];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            // M2 is the item area, QTDUND*(COMPRIMENTO*ALTURA) rounded to 3 places. It becomes the
            // lot quantity in the complement row.
            SqlCommand cmd = new SqlCommand(@"SELECT CODESTRUTURA,(SELECT NOMEFANTASIA FROM TPRD(NOLOCK) WHERE IDPRD=ZKITEMPA.IDPRD AND CODCOLIGADA=ZKITEMPA.CODCOLIGADA) NOMEFANTASIA, NUMEROLOTE, COMPRIMENTO, ALTURA, ESPESSURA, IDPRD, ROUND(QTDUND*(COMPRIMENTO*ALTURA),3) M2, QTDUND FROM ZKITEMPA(NOLOCK) WHERE IDLOTE=-1 AND  CODORDEM=@CODORDEM AND CODCOLIGADA=" + codcoligada, conn);
            cmd.Parameters.AddWithValue("@CODORDEM", codord ?? "");
            SqlDataReader dr = cmd.ExecuteReader();
            DataTable tblproduto = new DataTable();
            tblproduto.Load(dr);

            // There is no transaction. Items handled before a failure keep their lots and their
            // new IDLOTE, so a retry only picks up the remaining -1 rows.
            foreach (DataRow dr1 in tblproduto.Rows)
            {
                // Takes a new IDLOTEPRD key for this company. The same value is used in both
                // inserts and in the write-back below.
                String newidlote = d.NewKey("IDLOTEPRD", codcoligada, "T").ToString();
                String guid = System.Guid.NewGuid().ToString();

                // The new lot starts with IDSTATUS 1 and the kit item's NUMEROLOTE as NUMLOTE, and
                // stores the order code in CAMPOLIVRE1. DATAENTRADA is the chosen date as
                // yyyyMMdd.
                SqlCommand cmd1 = new SqlCommand(@"INSERT INTO TLOTEPRD(CODCOLIGADA, IDLOTE, IDPRD, IDSTATUS, NUMLOTE, RECCREATEDBY, RECCREATEDON, CAMPOLIVRE1, RECMODIFIEDON, RECMODIFIEDBY, DATAFABRICACAO, DATAENTRADA) VALUES("+ codcoligada + ","+newidlote+","+dr1["IDPRD"]+@",1,@NUMEROLOTE,@USUARIO,GETDATE(),'ZaltaTor - Ordem[' + @CODORDEM + ']',GETDATE(),@USUARIO,GETDATE(),'"+Convert.ToDateTime(dataentrada.Text).ToString("yyyyMMdd")+"')",conn);
                cmd1.Parameters.AddWithValue("@NUMEROLOTE", dr1["NUMEROLOTE"].ToString());
                cmd1.Parameters.AddWithValue("@USUARIO", usuario);
                cmd1.Parameters.AddWithValue("@CODORDEM", codord ?? "");
                try
                {
                    cmd1.ExecuteNonQuery();
                } catch (Exception ex)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + ToastText(ex.Message.TrimEnd()) + "').css('width','500px')", true);                    
                    conn.Close();
                    return false;
                }

                // The complement row copies the item dimensions into both the gross and net
                // columns, and uses M2 for both quantities, with commas turned into dots.
                // NUMEROLOTE fills both NUMBLORIGEM and RGLOTE. The command reuses the parameters
                // added for the first insert and adds two more.
                cmd1.CommandText = @"INSERT INTO ZLOTEPRDCOMPL (CODESTRUTURA, ULTIMOUSUARIO, GUID, IDAPONTAPRODUCAO,SEQUENCIALCHAPA, TIPOPRD, ULTIMAALTERACAO, NUMBLORIGEM, CODORDEM, CODCOLIGADA, IDLOTE,IDLOTEORIGEM, IDPRD, RGLOTE, DESCRICAOLOTE, USERNAME,COMPRIMENTOBRUTO,ALTURABRUTA, QUANTIDADEBRUTA, ESPESSURABRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA,ESPESSURALIQUIDA, QUANTIDADELIQUIDA) VALUES(@CODESTRUTURA,@USUARIO,'" + guid + @"',NULL,NULL, 4, GETDATE(),@NUMEROLOTE,@CODORDEM, " + codcoligada + @" ," + newidlote+@",null,"+dr1["IDPRD"]+",@NUMEROLOTE,@NOMEFANTASIA,@USUARIO," + dr1["COMPRIMENTO"].ToString().Replace(",",".") + @"," + dr1["ALTURA"].ToString().Replace(",", ".") + "," + dr1["M2"].ToString().Replace(",", ".") + "," + dr1["ESPESSURA"].ToString().Replace(",", ".") + "," + dr1["COMPRIMENTO"].ToString().Replace(",", ".") + "," + dr1["ALTURA"].ToString().Replace(",", ".") + "," + dr1["ESPESSURA"].ToString().Replace(",", ".") +","+ dr1["M2"].ToString().Replace(",", ".")+")";
                cmd1.Parameters.AddWithValue("@CODESTRUTURA", dr1["CODESTRUTURA"].ToString());
                cmd1.Parameters.AddWithValue("@NOMEFANTASIA", dr1["NOMEFANTASIA"].ToString());
                try
                {
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + ToastText(ex.Message.TrimEnd().Replace("'","\"")) + "').css('width','500px')", true);
                    conn.Close();
                    return false;
                }

                // Replaces the -1 marker so the item is not turned into a lot again. The filter on
                // NUMEROLOTE updates every -1 item of the order that shares this lot number.
                cmd1.CommandText = "UPDATE ZKITEMPA SET IDLOTE=" + newidlote + " WHERE NUMEROLOTE=@NUMEROLOTE AND IDLOTE=-1 AND CODORDEM=@CODORDEM AND CODCOLIGADA="+codcoligada;
                cmd1.ExecuteNonQuery();
            }
            conn.Close();
            return true;
        }


        /// <summary>
        /// Posts the order's ZLOTEPRDCOMPL lots that have no movement yet to the first TIPOLOCAL
        /// 'A' location. On success it stamps the new IDMOV on those lots, logs them in KMovestoque
        /// and reloads the page.
        /// </summary>
        protected void callwsentrada()
        {
            DAO d = new DAO();
            string usuario = Session["user"].ToString();
            string codord = Request.QueryString["order"];
            string itemmov = "";
            string movmp = "";
            int nsequencial = 1;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand cmd1 = new SqlCommand("",conn);
            // Missing location makes ToString throw. This routine is called from callws without a
            // try, so that exception is not turned into a toast.
            cmd1.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND TIPOLOCAL='A' AND  CODFILIAL=1";
            String codlocal = cmd1.ExecuteScalar().ToString();
            // IDMOV IS NULL is the pending marker. It matches the filter of the grids built in
            // Page_Load.
            SqlCommand cmd = new SqlCommand("SELECT  IDPRD, IDLOTE,  QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK)  WHERE  CODORDEM=@CODORDEM AND IDMOV IS NULL AND  CODCOLIGADA=" + codcoligada, conn);
            cmd.Parameters.AddWithValue("@CODORDEM", codord ?? "");
            SqlDataReader dr = cmd.ExecuteReader();
            DataTable tblproduto = new DataTable();
            tblproduto.Load(dr);
            // With nothing pending, an alert is shown and the window is closed instead of posting
            // an empty movement.
            if (tblproduto.Rows.Count==0)
            {
                conn.Close();
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "alert('Nenhum item para Movimentar !');window.close();", true);
                return;
            }
            // Same numbering and comma-to-dot rule as the withdrawal. A row with an empty IDLOTE
            // gets an item but no lot element.
            foreach (DataRow dr1 in tblproduto.Rows)
            {
                itemmov = itemmov + @"<TITMMOV>   
                               <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <CODFILIAL>1</CODFILIAL>      
                               <CODLOC>" + codlocal + @"</CODLOC>       
                               <NSEQITMMOV>" + nsequencial.ToString() + @"</NSEQITMMOV>
                               <NUMEROSEQUENCIAL>" + nsequencial.ToString() + @"</NUMEROSEQUENCIAL>
                               <IDPRD>" + dr1["IDPRD"] + @"</IDPRD>          
                               <QUANTIDADE>" + dr1["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + @"</QUANTIDADE> 
                             </TITMMOV>";
                if (dr1["IDLOTE"].ToString() != "")
                {
                    movmp = movmp + @"<TITMLOTEPRD>   
                               <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <NSEQITMMOV>" + nsequencial.ToString() + @"</NSEQITMMOV>
                               <IDLOTE>" + dr1["IDLOTE"] + @"</IDLOTE>          
                               <QUANTIDADE2>" + dr1["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + @"</QUANTIDADE2> 
                             </TITMLOTEPRD>";
                }
                nsequencial++;
            }



            wstotvs.RM_IwsDataServer wstotvs = new wstotvs.RM_IwsDataServer();
            wstotvs.Url = ConfigurationManager.AppSettings.Get("urlwstotvs") + "/wsDataServer/IwsDataServer";
            wstotvs.PreAuthenticate = true;
            wstotvs.Credentials = new NetworkCredential(ConfigurationManager.AppSettings.Get("userwstotvs"), ConfigurationManager.AppSettings.Get("senhawstotvs"));
            string xml;
            string esquema = "";

            // Entries use the company's CODTMVENTRADA type.
            cmd1.CommandText = "SELECT TOP 1 CODTMVENTRADA FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
            String codtmv = cmd1.ExecuteScalar().ToString();
            String context = @"<Context>
                  <CodColigada>" + codcoligada + @"</CodColigada>
                  <CodUsuario>" + usuario + @"</CodUsuario>
                  <CodSistema>T</CodSistema>
                  </Context>
                  <TMOV>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                    <CODFILIAL>1</CODFILIAL>
                    <CODLOC>" + codlocal + @"</CODLOC>
                    <CODTMV>" + codtmv + @"</CODTMV>
                    <TIPO>P</TIPO>
                    <STATUS>N</STATUS>
                    <DATAEMISSAO>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                    <DATASAIDA>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd") + @"</DATASAIDA>
                    <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                    <FLAGPROCESSADO>0</FLAGPROCESSADO>
                    <STSEMAIL>0</STSEMAIL>
                    <INTEGRADOAUTOMACAO>0</INTEGRADOAUTOMACAO>
                    <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                    <OBSERVACAO></OBSERVACAO>
                    <CAMPOLIVRE1>" + SecurityElement.Escape(codord) + @"</CAMPOLIVRE1>
                  </TMOV>
                  " + itemmov + movmp + @"
                 <TMOVCOMPL>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                  </TMOVCOMPL>
               </MovMovimento>";
            // Built only after all items are added, so it holds the full context.
            xmlpuro= "<Movimento>"+ context + "</Movimento>";

            try
            {
                esquema = wstotvs.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
            } catch (Exception ex)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.error('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px');", true);
                conn.Close();
                return;
            }
            
            // Same merge as in the withdrawals: the schema loses its closing tag and context
            // supplies it.
            xml = esquema.Replace("</MovMovimento>", "") + context.Replace("<MovMovimento>","");
            String result = "";
            try
            {

                result = wstotvs.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);

            } catch (Exception ex)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.error('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px');", true);
                conn.Close();
                return;
            }
            // Entries allow up to 14 characters before the result is treated as an error, compared
            // with 11 for withdrawals.
            if (result.Length > 14)
            {
                conn.Close();
                // Keeps only the text before the first "===" for the warning.
                result = result.Substring(0,result.IndexOf("==="));
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + ToastText(result.TrimEnd()) + "').css('width','600px')", true);
                
            }
            else
            {
                // Example: with coligada 1, "1;56789" gives idmov "56789".
                string idmov = result.Replace(codcoligada + ";", "");
                // Stamps the movement on every lot of the order that is still unlinked, so they
                // leave the pending list. cmd1 had no parameters before, so @CODORDEM is added
                // here.
                cmd1.CommandText = "UPDATE ZLOTEPRDCOMPL SET IDMOV=" + idmov + " WHERE CODORDEM=@CODORDEM AND IDMOV IS NULL AND CODCOLIGADA=" + codcoligada;
                cmd1.Parameters.AddWithValue("@CODORDEM", codord ?? "");
                cmd1.ExecuteNonQuery();
                conn.Close();
                atualizamovestoque(idmov,codtmv);
                // Reloads the page so the grids are rebuilt without the posted lots.
                Response.Redirect(Request.Url.ToString());
            }
        }
        /// <summary>
        /// Entry for Recortados and any other source not handled by callwsentrada. It first turns
        /// pending kit items into lots, then posts the kit items whose lot number is not yet in
        /// KMOVESTOQUE.
        /// </summary>
        protected void callwsentradarecortados()
        {
            DAO d = new DAO();
            string usuario = Session["user"].ToString();
            string codord = Request.QueryString["order"];
            string itemmov = "";
            string movmp = "";
            int nsequencial = 1;
            // Lots must exist first: geralotes replaces IDLOTE -1 with real ids, so each item
            // below can carry a TITMLOTEPRD element. A false result means a toast is already
            // registered.
            if (!geralotes()) return;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand cmd1 = new SqlCommand("", conn);
            cmd1.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND TIPOLOCAL='A' AND  CODFILIAL=1";
            String codlocal = cmd1.ExecuteScalar().ToString();
            // The quantity is the item area, for example 4×(2.5×1.2)=12.000. Items whose
            // NUMEROLOTE already appears in KMOVESTOQUE.LOTE for the order are skipped. That is
            // how earlier entries are excluded.
            SqlCommand cmd = new SqlCommand("SELECT  IDPRD, IDLOTE,  ROUND(QTDUND*(COMPRIMENTO*ALTURA),3) QUANTIDADELIQUIDA FROM ZKITEMPA(NOLOCK)  WHERE  CODORDEM=@CODORDEM AND NUMEROLOTE NOT IN (SELECT LOTE FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA=ZKITEMPA.CODCOLIGADA AND CODORDEM=ZKITEMPA.CODORDEM) AND  CODCOLIGADA=" + codcoligada, conn);
            cmd.Parameters.AddWithValue("@CODORDEM", codord ?? "");
            SqlDataReader dr = cmd.ExecuteReader();
            DataTable tblproduto = new DataTable();
            tblproduto.Load(dr);
            // The lots created by geralotes stay even when nothing is posted here.
            if (tblproduto.Rows.Count == 0)
            {
                conn.Close();
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "alert('Nenhum item para Movimentar !');window.close();", true);
                return;
            }
            foreach (DataRow dr1 in tblproduto.Rows)
            {
                itemmov = itemmov + @"<TITMMOV>   
                               <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <CODFILIAL>1</CODFILIAL>      
                               <CODLOC>" + codlocal + @"</CODLOC>       
                               <NSEQITMMOV>" + nsequencial.ToString() + @"</NSEQITMMOV>
                               <NUMEROSEQUENCIAL>" + nsequencial.ToString() + @"</NUMEROSEQUENCIAL>
                               <IDPRD>" + dr1["IDPRD"] + @"</IDPRD>          
                               <QUANTIDADE>" + dr1["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + @"</QUANTIDADE> 
                             </TITMMOV>";
                // After geralotes, IDLOTE is either a real id or still -1, so this check does not
                // skip rows. A -1 would be sent as the lot id.
                if (dr1["IDLOTE"].ToString() != "")
                {
                    movmp = movmp + @"<TITMLOTEPRD>   
                               <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <NSEQITMMOV>" + nsequencial.ToString() + @"</NSEQITMMOV>
                               <IDLOTE>" + dr1["IDLOTE"] + @"</IDLOTE>          
                               <QUANTIDADE2>" + dr1["QUANTIDADELIQUIDA"].ToString().Replace(",", ".") + @"</QUANTIDADE2> 
                             </TITMLOTEPRD>";
                }
                nsequencial++;
            }



            wstotvs.RM_IwsDataServer wstotvs = new wstotvs.RM_IwsDataServer();
            wstotvs.Url = ConfigurationManager.AppSettings.Get("urlwstotvs") + "/wsDataServer/IwsDataServer";
            wstotvs.PreAuthenticate = true;
            wstotvs.Credentials = new NetworkCredential(ConfigurationManager.AppSettings.Get("userwstotvs"), ConfigurationManager.AppSettings.Get("senhawstotvs"));
            string xml;
            string esquema = "";

            // Same entry type as callwsentrada.
            cmd1.CommandText = "SELECT TOP 1 CODTMVENTRADA FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
            String codtmv = cmd1.ExecuteScalar().ToString();

            String context = @"<Context>
                  <CodColigada>" + codcoligada + @"</CodColigada>
                  <CodUsuario>" + usuario + @"</CodUsuario>
                  <CodSistema>T</CodSistema>
                  </Context>
                  <TMOV>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                    <CODFILIAL>1</CODFILIAL>
                    <CODLOC>" + codlocal + @"</CODLOC>
                    <CODTMV>" + codtmv + @"</CODTMV>
                    <TIPO>P</TIPO>
                    <STATUS>N</STATUS>
                    <DATAEMISSAO>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                    <DATASAIDA>" + Convert.ToDateTime(dataentrada.Text).ToString("yyyy-MM-dd") + @"</DATASAIDA>
                    <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                    <FLAGPROCESSADO>0</FLAGPROCESSADO>
                    <STSEMAIL>0</STSEMAIL>
                    <INTEGRADOAUTOMACAO>0</INTEGRADOAUTOMACAO>
                    <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                    <OBSERVACAO></OBSERVACAO>
                    <CAMPOLIVRE1>" + SecurityElement.Escape(codord) + @"</CAMPOLIVRE1>
                  </TMOV>
                  " + itemmov + movmp + @"
                 <TMOVCOMPL>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                  </TMOVCOMPL>
               </MovMovimento>";
            xmlpuro = "<Movimento>" + context + "</Movimento>";

            try
            {
                esquema = wstotvs.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
            }
            catch (Exception ex)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.error('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px');", true);
                conn.Close();
                return;
            }

            xml = esquema.Replace("</MovMovimento>", "") + context.Replace("<MovMovimento>", "");
            String result = "";
            try
            {

                result = wstotvs.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);

            }
            catch (Exception ex)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.error('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px');", true);
                conn.Close();
                return;
            }
            // Same 14-character error threshold and "===" cut as callwsentrada.
            if (result.Length > 14)
            {
                conn.Close();
                result = result.Substring(0, result.IndexOf("==="));
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + ToastText(result.TrimEnd())+ "').css('width','600px')", true);

            }
            else
            {
                // No source rows are updated here. The KMovestoque rows written by
                // atualizamovestoque, whose LOTE matches the kit NUMEROLOTE, are what exclude
                // these items next time.
                string idmov = result.Replace(codcoligada + ";", "");
                conn.Close();
                // No redirect follows, so the final alert from atualizamovestoque closes the
                // window.
                atualizamovestoque(idmov,codtmv);
                
            }
        }





        /// <summary>
        /// Writes one KMovestoque row per item of the saved movement, with the order, workstation,
        /// structure and lot number. For Recortados entries it also refreshes the lot's net and
        /// gross quantities from TLOTEPRDLOC. It ends by alerting success and closing the window.
        /// </summary>
        private void atualizamovestoque(string idmov, string codtmv)
        {
            string usu = Session["user"].ToString();
            Sofint.Lib.SofintData d = new Sofint.Lib.SofintData();
            // These are static assignments on SofintContext, made before the queries below and
            // repeated on every call.
            Sofint.Lib.SofintContext.codcoligada = codcoligada;
            Sofint.Lib.SofintContext.codusuario = usu;
            Sofint.Lib.SofintContext.conexao = "Provider=SQLOLEDB;" + ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;

            string codord = Request.QueryString["order"];
            string tipo = "";
            System.Data.DataTable li = new System.Data.DataTable();
            // The four trailing arguments supply, in order, the order code twice, the movement id
            // and the company code, for the placeholders :A, :Z, :B and :C. The LEFT JOIN keeps
            // items without a lot, with NUMLOTE null. CODESTRUTURA and CODPOSTO come from the
            // first matching order item and workstation.
            li = d.QuerySelect("ITM", "SELECT A.NSEQITMMOV, A.CODFILIAL,A.IDPRD, A.NSEQITMMOV, A.QUANTIDADE," +
                "(SELECT NUMLOTE FROM TLOTEPRD(NOLOCK) WHERE IDLOTE=B.IDLOTE AND CODCOLIGADA=B.CODCOLIGADA) NUMLOTE," +
                "            (SELECT TOP 1 CODESTRUTURA FROM KITEMORDEM(NOLOCK) WHERE CODORDEM=:A AND CODCOLIGADA=B.CODCOLIGADA) CODESTRUTURA," +
                @"              (SELECT TOP 1 CODPOSTO FROM KATVESTPOSTO(NOLOCK) WHERE CODESTRUTURA=((SELECT TOP 1 CODESTRUTURA FROM KITEMORDEM(NOLOCK) WHERE CODORDEM=:Z AND CODCOLIGADA=B.CODCOLIGADA)) AND CODCOLIGADA=A.CODCOLIGADA)  CODPOSTO
            FROM TITMMOV A(NOLOCK) 
           LEFT JOIN TITMLOTEPRD B(NOLOCK) ON A.IDMOV=B.IDMOV AND A.NSEQITMMOV=B.NSEQITMMOV AND B.CODCOLIGADA=A.CODCOLIGADA
          WHERE A.IDMOV=:B AND A.CODCOLIGADA=:C", codord, codord, idmov, codcoligada);
            foreach (System.Data.DataRow dr in li.Rows)
            {
                String temp;
                // A movement type whose first character is "1" gives type "E" and a negated
                // quantity. Any other type gives "B" with the quantity as is. For example, "12,5"
                // becomes "-12.5" under such a type.
                if (codtmv.Substring(0, 1) == "1") { temp = "-" + dr["QUANTIDADE"].ToString().Replace(',', '.'); tipo = "E"; }
                else { temp = dr["QUANTIDADE"].ToString().Replace(',', '.'); tipo = "B"; }
                try
                {
                    // NSeq is a new key for each row. CodModelo is always "Base", and the three
                    // timestamps are written as yyyyMMdd HH:mm:ss. The created and modified users
                    // are the context user set above.
                    d.queryexec("Insert Into KMovestoque (NSeq,CodColigada,CodFilial,Idmov,IdProduto,Qtde,"+
                               "CodOrdem,CodPosto,CodEstrutura,CodModelo,DataHora,Usuario,TipoMov,"+
                               "NSeqItmMov,LOTE, RECCREATEDBY,RECCREATEDON,RECMODIFIEDBY,RECMODIFIEDON)"+
                               "Values (:NSeq,:CodColigada,:CodFilial,:IdMov,:IdProduto,:Qtde,"+
                               ":CodOrdem,:CodPosto,:CodEstrutura,:CodModelo,:DataHora,:Usuario,"+
                               ":TipoMov,:aNSeqItmMov,:LOTE,:BY,:ON,:MODF,:IED)",
                               d.NovaChave("NSeq","K","0"), codcoligada,dr["CODFILIAL"],idmov,dr["IDPRD"],temp,
                               codord,dr["CODPOSTO"],dr["CODESTRUTURA"],"Base",System.DateTime.Now.ToString("yyyyMMdd HH:mm:ss"),
                               usu,tipo,dr["NSEQITMMOV"],dr["NUMLOTE"], Sofint.Lib.SofintContext.codusuario, System.DateTime.Now.ToString("yyyyMMdd HH:mm:ss"),
                               Sofint.Lib.SofintContext.codusuario, System.DateTime.Now.ToString("yyyyMMdd HH:mm:ss"));
                } catch (Exception ex)
                {
                    // The first failed insert stops the loop. Rows already inserted stay, and the
                    // success alert and quantity refresh are skipped.
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + ToastText(ex.Message.TrimEnd()) + "').css('width','600px');", true);
                    return;
                }
            }

            // Only a Recortados entry refreshes quantities, and only for the single lot returned
            // by TOP 1 from this movement's TITMLOTEPRD rows.
            if ((Request.QueryString["source"] == "Recortados") && (Request.QueryString["service"]=="in"))
            {
                // Sets both the net and gross quantities to the sum of SALDOFISICO2 over all
                // TLOTEPRDLOC rows of the lot. If the lot has no such rows, both become NULL.
                d.queryexec(@"UPDATE ZLOTEPRDCOMPL SET QUANTIDADELIQUIDA = (SELECT SUM(SALDOFISICO2) FROM TLOTEPRDLOC(NOLOCK) WHERE IDLOTE = ZLOTEPRDCOMPL.IDLOTE AND CODCOLIGADA = ZLOTEPRDCOMPL.CODCOLIGADA), QUANTIDADEBRUTA = (SELECT SUM(SALDOFISICO2) FROM TLOTEPRDLOC(NOLOCK) WHERE IDLOTE = ZLOTEPRDCOMPL.IDLOTE AND CODCOLIGADA = ZLOTEPRDCOMPL.CODCOLIGADA)
      WHERE IDLOTE IN (SELECT TOP 1 IDLOTE FROM TITMLOTEPRD(NOLOCK) WHERE IDMOV=" + idmov + " AND CODCOLIGADA= "+codcoligada+") AND CODCOLIGADA= " + codcoligada);
            }


            // All paths that reach this point register the same "setvar" key, so this alert
            // replaces any earlier toast registered in the request.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "alert('Processo Finalizado com Sucesso !');window.close();", true);
        }
    }
}
