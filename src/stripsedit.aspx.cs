/*
 * Edits one production order, identified by the "order" query-string value and limited to the
 * session's company code, through postback handlers that each open their own SQL connection.
 * Page_Load runs first on every request, rejects requests without a session or permission, and
 * stores the company code in globalcoligada, which the handlers use as the company filter.
 * Handlers add or remove the order's lots, consumption lines, labor allocations, stoppages and
 * produced pieces, then rebind the matching data source and refresh its UpdatePanel so only that
 * part of the page redraws. Most inserts first fetch a CODESTRUTURA from the order's lot rows and
 * stop with a client message when there is none, and several then raise KORDEM.STATUS to 3 when it
 * is lower. The value "-1" for "order" marks an order not yet saved, and the two setparametro
 * overloads add or overwrite the parameters of commands and data sources.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using Zaltator.classes;

namespace Zaltator
{
    public class stripsedit : System.Web.UI.Page
    {
        /// <summary>
        /// Set from Session["codcoligada"] in Page_Load on every request, postbacks included, so
        /// event handlers, which ASP.NET runs after Page_Load, see it filled; the empty default is
        /// only visible before Page_Load.
        /// </summary>
        string globalcoligada = "";
        string globalfilial = "";

        /// <summary>
        /// Controls declared in the page markup and matched to these fields by ID; handlers read
        /// their Text, SelectedValue, Value and Items, and call Update on the UpdatePanels after a
        /// change.
        /// </summary>
        protected HtmlForm frmEditPedido;
        protected ScriptManager ScriptManager1;
        protected Button btnconcluir;
        protected HiddenField status;
        protected UpdatePanel updatepanel10;
        protected GridView GridView2;
        protected UpdatePanel updatepanel12;
        protected GridView GridView5;
        protected DropDownList DropDownList1;
        protected TextBox qtdconsumo;
        protected UpdatePanel updatepanelbutton1;
        protected Button btnconfmodalconsumo;
        protected UpdatePanel UpdatePanel1;
        protected GridView GridView1;
        protected UpdatePanel UpdatePanel5;
        protected GridView GridView3;
        protected UpdatePanel UpdatePanel8;
        protected GridView GridView4;
        protected UpdatePanel UpdatePanel14;
        protected Button btrefreshmov;
        protected UpdatePanel UpdatePanelMov;
        protected GridView tablemov;
        /// <summary>
        /// Its SelectCommand and parameters are replaced at run time by buscamov.
        /// </summary>
        protected SqlDataSource dsMov;
        protected UpdatePanel UpdatePanel16;
        protected Button Button5;
        protected Button Button6;
        protected GridView GridView7;
        protected UpdatePanel UpdatePanel15;
        protected GridView GridView6;
        /// <summary>
        /// Shared by listabaixas and listaentradas: each overwrites SelectCommand, so the grid
        /// shows whichever list was requested last.
        /// </summary>
        protected SqlDataSource dsEntSai;
        protected SqlDataSource dsCusto;
        protected SqlDataSource dsConsumo;
        protected SqlDataSource dsMaoObra;
        protected SqlDataSource dsProdutoAcabado;
        /// <summary>
        /// SelectCommand and parameters are written by listabloco from the search box and session
        /// values.
        /// </summary>
        protected SqlDataSource dsAptBloco;
        protected SqlDataSource dsBlocos;
        protected SqlDataSource dsCombo;
        protected SqlDataSource dsAptMaoObra;
        protected SqlDataSource dsParada;
        protected SqlDataSource dsAptParada;
        protected SqlDataSource dsCarga;
        protected DropDownList DropDownList2;
        protected TextBox modaldthrinicio;
        protected TextBox modaldthrfinal;
        protected UpdatePanel updatepanel2;
        protected Button Button3;
        protected DropDownList DropDownList3;
        protected TextBox dthrparadainicio;
        protected TextBox dthrparadafim;
        protected TextBox observacaoparada;
        protected UpdatePanel updatepanel3;
        protected Button Button4;
        protected TextBox buscabloco;
        protected UpdatePanel UpdatePanel6;
        protected Button btndfd;
        protected UpdatePanel dropdownpanel;
        protected ListBox listachapas;
        protected UpdatePanel updatepanel4;
        protected Button Button1;
        protected UpdatePanel updatepanel13;
        protected DropDownList DropDownList6;
        protected TextBox qtdund;
        protected Button Button8;
        protected TextBox comprimento;
        protected Button Button9;
        protected TextBox altura;
        protected Button Button10;
        protected UpdatePanel updatepanel11;
        protected Button Button11;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.End ends the request here, so none of the checks below run without the
            // authenticated flag.
            if (Session["autenticated"] == null)
            {
                Response.Clear();
                Response.Write("Sessão expirada. Faça novamente o login");
                Response.End();
            }

            // The permission check receives the session user name in upper case; Session["user"]
            // must therefore be set whenever the authenticated flag is.
            Security valid = new Security();
            if (!valid.CheckUserPage(Session["user"].ToString().ToUpper()))
            {
                Response.Clear();
                Response.Write("[" + Session["user"].ToString().ToUpper() + "] Usuário sem permissão para acessar este recurso !");
                Response.End();
            }
            // Without a company code the browser is told to close the window. The page's data
            // sources need the code, so only the close script is sent.
            if (Session["codcoligada"] == null) { Response.Write("<script>window.close();</script>"); Response.End(); }
            globalcoligada = Session["codcoligada"].ToString();

            // HeaderRow stays null until a grid is bound, so binding first gives a header row
            // whose TableSection can be set, making it render inside a thead element rather than
            // as an ordinary row.
            if (GridView2.HeaderRow == null) GridView2.DataBind();
            GridView2.HeaderRow.TableSection = TableRowSection.TableHeader;
            if (GridView5.HeaderRow == null) GridView5.DataBind();
            GridView5.HeaderRow.TableSection = TableRowSection.TableHeader;

            // On the first load of a new order a number is built for the browser: the key from
            // dao.NewKey padded to six digits, a slash and the last two digits of the current
            // year, so key 42 gives "000042/" followed by those two digits. It and the user name
            // are emitted as the JavaScript variables novaordem and geraluser.
            if (Request.QueryString["order"] == "-1" && !IsPostBack)
            {
                DAO dao = new DAO();
                string queryorder = dao.NewKey("KORDEM-1", "1", "K").ToString().PadLeft(6, '0') + "/" + DateTime.Today.Year.ToString().Substring(2, 2);
                Title = "Nova OP Recortados";
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var novaordem='" + queryorder + "'; var geraluser='" + Session["user"] + "'", true);
            }
            // Saved orders only get geraluser; both blocks skip postbacks, so these variables are
            // written only when the page is first requested.
            if (Request.QueryString["order"] != "-1" && !IsPostBack)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var geraluser='" + Session["user"] + "'", true);
            }
        }
        /// <summary>
        /// Fills the first select parameter by position with the order value; the "order"
        /// query-string value must be present, as ToString is called on it.
        /// </summary>
        protected void dsCusto_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Same positional rule and precondition as dsCusto_Selecting.
        /// </summary>
        protected void dsConsumo_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Lists the order's KMOVESTOQUE rows whose QTDE is positive; listaentradas runs the same
        /// query for negative QTDE. Quantities pass through ABS, so both lists show positive
        /// numbers, e.g. a QTDE of -3 shows as 3.
        /// </summary>
        protected void listabaixas(object sender, EventArgs e)
        {
            string queryorder = Request.QueryString["order"];
            dsEntSai.SelectCommand = @"SELECT TPRD.IDPRD, TPRD.CODUNDCONTROLE, CODIGOPRD, NOMEFANTASIA, 
            CODUNDCONTROLE, ABS(QTDE) QUANTIDADE, LOTE IDLOTE  
             FROM KMOVESTOQUE A(NOLOCK)
  JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA
   WHERE A.CODORDEM=@ordem AND QTDE>0 AND TPRD.CODCOLIGADA=@coligada ORDER BY NOMEFANTASIA";
            // setparametro writes these as the DefaultValue of named select parameters, so
            // repeated clicks replace the values instead of adding duplicates.
            setparametro(dsEntSai, "ordem", queryorder);
            setparametro(dsEntSai, "coligada", Session["codcoligada"]);

            // Binding the data source, then the panel, then calling Update redraws only
            // UpdatePanel16 in the partial postback.
            dsEntSai.DataBind();
            UpdatePanel16.DataBind();
            UpdatePanel16.Update();
        }
        /// <summary>
        /// Counterpart of listabaixas for rows with negative QTDE.
        /// </summary>
        protected void listaentradas(object sender, EventArgs e)
        {
            string queryorder = Request.QueryString["order"];
            dsEntSai.SelectCommand = @"SELECT TPRD.IDPRD, TPRD.CODUNDCONTROLE, CODIGOPRD, NOMEFANTASIA, 
            CODUNDCONTROLE, ABS(QTDE) QUANTIDADE , lote idlote
             FROM KMOVESTOQUE A(NOLOCK)
  JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA
   WHERE A.CODORDEM=@ordem AND QTDE<0 AND TPRD.CODCOLIGADA=@coligada " +
                "ORDER BY NOMEFANTASIA";
            setparametro(dsEntSai, "ordem", queryorder);
            setparametro(dsEntSai, "coligada", Session["codcoligada"]);

            dsEntSai.DataBind();
            UpdatePanel16.DataBind();
            UpdatePanel16.Update();


        }
        /// <summary>
        /// A new order ("-1") is passed to the query as the text "none" instead of "-1"; any other
        /// value passes through as given.
        /// </summary>
        protected void dsBlocos_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            if (Request.QueryString["order"].ToString() == "-1")
                e.Command.Parameters[0].Value = "none";
            else
                e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void dsMaoObra_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Removes one consumption row chosen by the button's CommandArgument, but only while
        /// EFETIVADO is 0. A zero row count therefore covers both an already effected row and a row
        /// that no longer exists, and both show the same warning; the grid is refreshed only when a
        /// row was deleted.
        /// </summary>
        protected void removeitem(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            string queryorder = Request.QueryString["order"];
            string idatvordemmp = bt.CommandArgument;
            SqlConnection scon = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            scon.Open();

            SqlCommand scmd = new SqlCommand("DELETE FROM KATVORDEMMP WHERE IDATVORDEMMATERIAPRIMA=@idmp AND CODORDEM=@ordem AND CODCOLIGADA=@coligada AND EFETIVADO=0", scon);
            setparametro(scmd, "@idmp", idatvordemmp);
            setparametro(scmd, "@ordem", queryorder);
            setparametro(scmd, "@coligada", globalcoligada);
            int rec = scmd.ExecuteNonQuery();
            if (rec == 0)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "toastr.warning('Baixas já efetivadas não podem ser excluídas !');", true);
            }
            else
            {
                scon.Close();
                dsConsumo.DataBind();
                UpdatePanel1.DataBind();
                UpdatePanel1.Update();
            }
        }
        /// <summary>
        /// Removes a lot from the order in two steps on the same command: first its ZKITEMMP row,
        /// then its KATVORDEMMP rows. The two deletes are not in a transaction, so when the second
        /// removes nothing the first stays done and the warning is shown.
        /// </summary>
        protected void removebloco(object sender, EventArgs e)
        {

            Button bt = (Button)sender;
            string queryorder = Request.QueryString["order"];
            string idlote = bt.CommandArgument;
            SqlConnection scon = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            scon.Open();
            SqlCommand scmd = new SqlCommand("DELETE FROM ZKITEMMP WHERE IDLOTE=@idlote AND CODORDEM=@ordem and codcoligada=@coligada ", scon);
            setparametro(scmd, "@idlote", idlote);
            setparametro(scmd, "@ordem", queryorder);
            setparametro(scmd, "@coligada", globalcoligada);
            int rec = scmd.ExecuteNonQuery();
            if (rec == 0)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Erro ao remover Matéria-Prima da OP').css(\"width\",\"650px\");", true);
            }
            else
            {
                // Only CommandText changes; @idlote, @ordem and @coligada are still on the command
                // from the first delete.
                scmd.CommandText = "DELETE FROM KATVORDEMMP WHERE  IDLOTE=@idlote AND CODORDEM=@ordem and codcoligada=@coligada";
                rec = scmd.ExecuteNonQuery();
                if (rec == 0)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Erro ao remover Matéria-Prima da OP').css(\"width\",\"650px\");", true);
                }
                else
                {
                    scon.Close();
                    dsBlocos.DataBind();
                    updatepanel10.DataBind();
                    updatepanel10.Update();

                }
            }
        }
        /// <summary>
        /// Deletes every allocation with this CODMO on the order, whatever its times; the row count
        /// is not checked and the list is always refreshed.
        /// </summary>
        protected void removemaoobra(object sender, EventArgs e)
        {

            Button bt = (Button)sender;
            string queryorder = Request.QueryString["order"];
            string idmo = bt.CommandArgument;
            SqlConnection scon = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            scon.Open();
            SqlCommand scmd = new SqlCommand("DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@ordem AND CODMO=@codmo AND CODCOLIGADA=@coligada", scon);
            setparametro(scmd, "@ordem", queryorder);
            setparametro(scmd, "@codmo", idmo);
            setparametro(scmd, "@coligada", globalcoligada);
            int rec = scmd.ExecuteNonQuery();
            scon.Close();
            dsMaoObra.DataBind();
            UpdatePanel5.DataBind();
            UpdatePanel5.Update();
        }
        /// <summary>
        /// CommandArgument carries two values separated by a semicolon, the reason code first and
        /// the start time second; without a semicolon pks[1] throws IndexOutOfRangeException.
        /// </summary>
        protected void removeparada(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            string queryorder = Request.QueryString["order"];
            string[] pks = bt.CommandArgument.ToString().Split(';');
            string idrazao = pks[0];
            string dtinicio = pks[1];
            SqlConnection scon = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            scon.Open();
            SqlCommand scmd = new SqlCommand("DELETE FROM KPARADAATV WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND CODRAZAO=@codrazao AND DTHRINICIO=@dtinicio", scon);
            setparametro(scmd, "@ordem", queryorder);
            setparametro(scmd, "@coligada", globalcoligada);
            setparametro(scmd, "@codrazao", idrazao);
            // The start time is passed as the text from the button, so it must be in a form SQL
            // Server can convert when comparing it with DTHRINICIO.
            setparametro(scmd, "@dtinicio", dtinicio);
            int rec = scmd.ExecuteNonQuery();
            scon.Close();
            dsParada.DataBind();
            UpdatePanel8.DataBind();
            UpdatePanel8.Update();
        }
        /// <summary>
        /// Adds a manual consumption line for the product selected in DropDownList1; the key comes
        /// from dao.NewKey before the quantity is checked.
        /// </summary>
        protected void insereitem(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string op = Request.QueryString["order"];
            string idmp = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
            string idprd = "0";
            // Decimal commas become dots so SQL Server can convert the text, e.g. "2,5" becomes
            // "2.5".
            string qtdd = qtdconsumo.Text.Replace(",", ".");
            idprd = DropDownList1.SelectedValue;
            if (qtdd == null || qtdd == "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Informe a quantidade do produto !');", true);
            }
            else
            {
                SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                // Finds an active structure (FINALIDADE 3, STATUSESTR 1) with a component whose
                // product is one of the lots already on the order; ExecuteScalar returns null when
                // no row matches, which the next check turns into an alert.
                SqlCommand cmd = new SqlCommand(@"SELECT TOP 1 A.CODESTRUTURA FROM KCOMPONENTE A(NOLOCK), KESTRUTURA B(NOLOCK) WHERE B.FINALIDADE=3 AND  A.CODESTRUTURA=B.CODESTRUTURA AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.IDPRODUTO IN(SELECT IDPRD FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=A.CODCOLIGADA AND B.STATUSESTR=1) AND A.CODCOLIGADA=@coligada", cn);
                setparametro(cmd, "@ordem", Request.QueryString["order"]);
                setparametro(cmd, "@coligada", globalcoligada);
                cn.Open();
                string codestrutura = (string)cmd.ExecuteScalar();
                if (codestrutura == null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "alert('Chapas não atreladas a nenhuma Ficha-Técnica');", true);
                }
                else
                {
                    // Fixed values are QTDUNITARIA 0, IDATIVIDADE 1, CODMODELO 'Base', CODFILIAL 1
                    // and EFETIVADO 0, the last being what lets removeitem delete the row later.
                    SqlCommand cd = new SqlCommand("INSERT INTO KATVORDEMMP (QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(0,1,'Base',0,0,@codestrutura,@idmp,@coligada,1,@ordem,@idprd,@qtd,getdate(),@usuario)", cn);
                    setparametro(cd, "@codestrutura", codestrutura);
                    setparametro(cd, "@idmp", idmp);
                    setparametro(cd, "@coligada", globalcoligada);
                    setparametro(cd, "@ordem", op);
                    setparametro(cd, "@idprd", idprd);
                    setparametro(cd, "@qtd", qtdd);
                    setparametro(cd, "@usuario", usuario);
                    cd.ExecuteNonQuery();
                    // The same command is reused, so @ordem and @coligada already carry this
                    // order; the status only rises to 3 and is never lowered by this step.
                    cd.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                    cd.ExecuteNonQuery();
                    cn.Close();
                    dsConsumo.DataBind();
                    UpdatePanel1.DataBind();
                    UpdatePanel1.Update();
                }
            }
        }
        /// <summary>
        /// Records a labor allocation for the code in DropDownList2 between the two times from the
        /// modal, using the first structure found among the order's lots.
        /// </summary>
        protected void inseremaoobra(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string op = Request.QueryString["order"];
            string idatvordem = "0";
            string dtinicio = modaldthrinicio.Text;
            string dtfim = modaldthrfinal.Text;
            string codmo = DropDownList2.SelectedValue;
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmd = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", cn);
            setparametro(cmd, "@ordem", Request.QueryString["order"]);
            setparametro(cmd, "@coligada", globalcoligada);
            cn.Open();
            string codestrutura = (string)cmd.ExecuteScalar();
            if (codestrutura == null)
            {
                // Without lots the browser gets an alert and is asked to close the window.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "alert('Insira as Chapas antes de iniciar o apontamento !').css('width','400px');", true);
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Fechar", "window.close()", true);
            }
            else
            {
                // IDATVORDEM is the literal "0" from idatvordem and is concatenated into the SQL. All
                // other values are parameters.
                SqlCommand cd = new SqlCommand(@"INSERT INTO KMAOOBRAALOC (CODMO,CODMODELO,EFETIVADO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, INDICEPROCESSO, DTHRINICIAL,DTHRFINAL, RECCREATEDON, RECCREATEDBY) VALUES(@codmo,'Base',0,@codestrutura," + idatvordem + ",@coligada,1,@ordem,0,@dtinicio,@dtfim,getdate(),@usuario)", cn);
                setparametro(cd, "@codmo", codmo);
                setparametro(cd, "@codestrutura", codestrutura);
                setparametro(cd, "@coligada", globalcoligada);
                setparametro(cd, "@ordem", op);
                // Convert.ToDateTime parses the text with the server's current culture and throws
                // FormatException on unreadable input; the yyyyMMdd HH:mm:ss form is one SQL
                // Server reads the same whatever its language setting.
                setparametro(cd, "@dtinicio", Convert.ToDateTime(dtinicio).ToString("yyyyMMdd HH:mm:ss"));
                setparametro(cd, "@dtfim", Convert.ToDateTime(dtfim).ToString("yyyyMMdd HH:mm:ss"));
                setparametro(cd, "@usuario", usuario);
                cd.ExecuteNonQuery();
                // As in insereitem, the status update reuses the insert's @ordem and @coligada
                // parameters.
                cd.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                cd.ExecuteNonQuery();
                cn.Close();
                dsMaoObra.DataBind();
                UpdatePanel5.DataBind();
                UpdatePanel5.Update();
            }
        }
        /// <summary>
        /// Records a stoppage for the reason in DropDownList3 with its free-text note; like
        /// inseremaoobra it needs a structure from the order's lots and converts both times to the
        /// yyyyMMdd HH:mm:ss form, and it writes IDATVORDEM as 1.
        /// </summary>
        protected void insereparada(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string op = Request.QueryString["order"];
            string idmod = "0";
            string dtinicio = dthrparadainicio.Text;
            string dtfim = dthrparadafim.Text;
            string codrazap = DropDownList3.SelectedValue;
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmd = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", cn);
            setparametro(cmd, "@ordem", Request.QueryString["order"]);
            setparametro(cmd, "@coligada", globalcoligada);
            cn.Open();
            string codestrutura = (string)cmd.ExecuteScalar();
            if (codestrutura == null)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Insira as Chapas antes de iniciar o apontamento !');", true);
            }
            else
            {
                SqlCommand cd = new SqlCommand(@"INSERT INTO KPARADAATV (OBSERVACAO, CODRAZAO,CODMODELO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, DTHRINICIO,DTHRFIM, RECCREATEDON, RECCREATEDBY) VALUES(@observacao,@codrazao,'Base',@codestrutura,1,@coligada,1,@ordem,@dtinicio,@dtfim,getdate(),@usuario)", cn);
                setparametro(cd, "@observacao", observacaoparada.Text);
                setparametro(cd, "@codrazao", codrazap);
                setparametro(cd, "@codestrutura", codestrutura);
                setparametro(cd, "@coligada", globalcoligada);
                setparametro(cd, "@ordem", op);
                setparametro(cd, "@dtinicio", Convert.ToDateTime(dtinicio).ToString("yyyyMMdd HH:mm:ss"));
                setparametro(cd, "@dtfim", Convert.ToDateTime(dtfim).ToString("yyyyMMdd HH:mm:ss"));
                setparametro(cd, "@usuario", usuario);
                cd.ExecuteNonQuery();
                cd.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                cd.ExecuteNonQuery();
                cn.Close();
                dsMaoObra.DataBind();
                UpdatePanel8.DataBind();
                UpdatePanel8.Update();
            }
        }
        protected void dsParada_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Fills the lot pick list for the search text. Only lots at the session's filial and at
        /// the location in Session["codlocindustria"] with SALDOFISICO2 above 0.1 appear; lots
        /// whose description starts with BLOCO, or that are already in ZKITEMMP for this order, are
        /// left out.
        /// </summary>
        protected void listabloco(object sender, EventArgs e)
        {

            string queryorder = Request.QueryString["order"];

            // Each item's text joins RGLOTE, DESCRICAOLOTE, the first five characters of the net
            // quantity as text (0 when null) followed by " M2", and the lot id; a quantity whose
            // text is "12.3456" appears as "12.34".
            dsAptBloco.SelectCommand = @"SELECT Z.IDLOTE,  RGLOTE +' - '+DESCRICAOLOTE+' - '+LEFT(cast(coalesce(z.QUANTIDADELIQUIDA,0) AS VARCHAR),5)+' M2'+ ' - IdLote: '+CAST(Z.IDLOTE AS VARCHAR) BLOCO 
                 FROM ZLOTEPRDCOMPL Z(NOLOCK)
                 JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@codfilial AND T.CODLOC=@codloc AND SALDOFISICO2>0.1 WHERE Z.CODCOLIGADA=@coligada AND DESCRICAOLOTE NOT LIKE 'BLOCO%' AND RGLOTE like @busca AND Z.IDLOTE NOT IN(SELECT IDLOTE FROM ZKITEMMP(NOLOCK) WHERE CODCOLIGADA=@coligada AND CODORDEM=@ordem) ORDER BY RGLOTE ";
            setparametro(dsAptBloco, "codfilial", Session["codfilial"]);
            setparametro(dsAptBloco, "codloc", Session["codlocindustria"]);
            setparametro(dsAptBloco, "coligada", globalcoligada);
            // The search text is used as a LIKE pattern exactly as typed, so "12%" matches every
            // RGLOTE starting with 12, text without wildcards matches only that exact RGLOTE, and
            // an empty box matches only an empty RGLOTE.
            setparametro(dsAptBloco, "busca", buscabloco.Text);
            setparametro(dsAptBloco, "ordem", queryorder);

            dsAptBloco.DataBind();
            dropdownpanel.DataBind();
            dropdownpanel.Update();
        }
        /// <summary>
        /// Adds each lot selected in listachapas to the order, and for each one creates the order's
        /// missing activities and a consumption line.
        /// </summary>
        protected void inserebloco(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            int cont = 0;
            string idlotes = "";

            foreach (ListItem li in listachapas.Items)
            {
                if (li.Selected)
                {
                    // Values are joined with a trailing semicolon, so lots 10 and 11 give
                    // "10;11;", which splits into "10", "11" and an empty entry that the loop
                    // skips.
                    idlotes = idlotes + li.Value + ";";
                    cont++;
                }
            }
            if (cont == 0)
            {
                //EXIBIR MENSAGEM
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Selecione as Chapas/Lotes !');", true);

            }
            else
            {


                string[] arrayidlotes = idlotes.Split(';');

                string codordem = "";
                // For a new order the number comes from the posted form field codordem instead of
                // the query string.
                if (Request.QueryString["order"] == "-1")
                    codordem = Request.Form["codordem"].ToString();
                else
                    codordem = Request.QueryString["order"];

                string idmod = "";
                string usuario = Session["user"].ToString();


                SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                cn.Open();
                foreach (string idlote in arrayidlotes)
                {
                    if (idlote == "")
                    {
                        continue;
                    }


                    // Looks for an active structure (FINALIDADE 3, STATUSESTR 1) that has the
                    // lot's product as a component.
                    SqlCommand cm1 = new SqlCommand(@"SELECT TOP 1 A.CODESTRUTURA FROM KCOMPONENTE A(NOLOCK), KESTRUTURA B(NOLOCK)
							WHERE B.FINALIDADE=3 AND  A.CODESTRUTURA=B.CODESTRUTURA AND A.CODCOLIGADA=B.CODCOLIGADA AND 
							A.IDPRODUTO IN(SELECT top 1 IDPRD FROM TLOTEPRD(NOLOCK) WHERE CODCOLIGADA=B.CODCOLIGADA AND IDLOTE=@idlote) AND B.STATUSESTR=1 AND A.CODCOLIGADA=@coligada", cn);
                    setparametro(cm1, "@idlote", idlote);
                    setparametro(cm1, "@coligada", Session["codcoligada"].ToString());

                    string codestrutura = (string)cm1.ExecuteScalar();
                    // Stops at the first lot without such a structure; lots handled earlier in the
                    // loop keep their rows, as nothing here runs in a transaction.
                    if (codestrutura == null || codestrutura == "")
                    {
                        cn.Close();
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Dentre as Chapas/Lotes selecionados, existem alguns que não estão " +
                            " presentes como Matéria-Prima em nenhuma Ficha-Técnica Ativa !').css(\"width\",\"850px\")", true);
                        return;
                    }

                    cm1.CommandText = "SELECT TOP 1 IDPRD FROM TLOTEPRD(NOLOCK) WHERE IDLOTE=@idlote AND CODCOLIGADA=@coligada";
                    string idprd = cm1.ExecuteScalar().ToString();
                    // A new command is created for each lot, and the parameters set here stay on
                    // it while CommandText changes, so the three inserts below share @idlote,
                    // @coligada, @codestrutura, @ordem, @idprd and @usuario.
                    setparametro(cm1, "@codestrutura", codestrutura);
                    setparametro(cm1, "@ordem", codordem);
                    setparametro(cm1, "@idprd", idprd);
                    setparametro(cm1, "@usuario", usuario);

                    //INSERE ITEM NA ORDEM
                    try
                    {
                        ///INSERE AS CHAPAS
                        cm1.CommandText = "INSERT INTO ZKITEMMP (CODESTRUTURA, CODCOLIGADA,CODFILIAL, CODORDEM, IDLOTE,IDPRD, IDITEMORDEM, CHAPA15, CHAPA2, CHAPA3) VALUES (@codestrutura,@coligada,1,@ordem,@idlote,@idprd,0,null,null,null)";
                        cm1.ExecuteNonQuery();

                        //GERA APONTAMENTO VAZIO COM ATIVIDADES
                        cm1.CommandText = "INSERT INTO KATVORDEM (CODETAPA, CODATIVIDADE, CUSTOPERDAMP, ATVCANCELADA, IDATVORDEM, DTHRINICIOPREV, " +
                            "CODMODELO, CODESTRUTURA,CODESTRUTURAFEITA, CODCOLIGADA,CODFILIAL, CODORDEM, RECCREATEDON, RECMODIFIEDON, RECCREATEDBY, RECMODIFIEDBY) " +
                            "SELECT " +
                            "(SELECT TOP 1 CODETAPA FROM KETAPA(NOLOCK)), CODATIVIDADE, 0,0," +
                            "cast((select COALESCE(max(idatvordem),0) from katvordem(nolock) where codordem=@ordem and codcoligada=@coligada) as integer)+cast(ROW_NUMBER() OVER( ORDER BY codatividade) as integer)," +
                            "GETDATE()," +
                            "'Base'," +
                            "CODESTRUTURA, CODESTRUTURA,@coligada,1,@ordem, GETDATE(), GETDATE(),@usuario,@usuario " +
                            "FROM KATVESTRUTURA(NOLOCK) WHERE CODCOLIGADA=@coligada AND CODESTRUTURA=@codestrutura " +
                            "AND CODATIVIDADE+CODESTRUTURA NOT IN (SELECT CODATIVIDADE+CODESTRUTURA FROM KATVORDEM(NOLOCK) WHERE CODCOLIGADA=@coligada AND CODORDEM=@ordem)";

                        cm1.ExecuteNonQuery();


                        //INSERE CHAPA COMO BAIXA
                        string idmp = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                        setparametro(cm1, "@idmp", idmp);
                        // Uses the IDATVORDEM of one activity of the structure as IDATIVIDADE and
                        // the lot's QUANTIDADELIQUIDA from ZLOTEPRDCOMPL as the quantity.
                        cm1.CommandText = "INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) " +
                        "SELECT TOP 1 @idlote,0,IDATVORDEM,'Base',0,0,@codestrutura,@idmp,@coligada,1,@ordem,@idprd,(select top 1  quantidadeliquida from zloteprdcompl(nolock) where idlote=@idlote and codcoligada=@coligada),getdate(),@usuario " +
                        "FROM KATVORDEM(NOLOCK) " +
                        "WHERE CODORDEM=@ordem AND CODESTRUTURA=@codestrutura AND CODCOLIGADA=@coligada";
                        cm1.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Single quotes are removed and the rest JavaScript-encoded before the
                        // message goes into the toastr call; returning here leaves the rows of
                        // earlier lots, and of earlier steps for this lot, in place.
                        string msg = HttpUtility.JavaScriptStringEncode(ex.Message.Replace("'", ""));
                        cn.Close();
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + msg + "')", true);
                        return;
                    }

                }
                cn.Close();

                dsBlocos.DataBind();
                updatepanel10.DataBind();
                updatepanel10.Update();
                // Calling listabloco again rebuilds the pick list with the current search, and the
                // lots just added drop out because the query excludes lots already in ZKITEMMP for
                // the order.
                listabloco(null, null);
            }
        }
        /// <summary>
        /// Moves the order forward according to the hidden status field. Status 3 goes to 5. Below
        /// 3, the order items are created first and, once they all are, the status goes to 3. Other
        /// values change nothing.
        /// </summary>
        protected void concluirserrada(object sender, EventArgs e)
        {
            string queryorder = Request.QueryString["order"];
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            cn.Open();
            // The hidden field holds the status as text, and "3" is compared as a string before
            // any number conversion.
            if (status.Value == "3")
            {
                // This update has no condition on the current status.
                SqlCommand cmdorder = new SqlCommand("UPDATE KORDEM SET STATUS=5 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", cn);
                setparametro(cmdorder, "@ordem", queryorder);
                setparametro(cmdorder, "@coligada", globalcoligada);
                cmdorder.ExecuteNonQuery();
                cn.Close();
                // Response.Redirect reloads the same URL, so the page comes back with the new
                // status on a full request.
                Response.Redirect(Request.Url.ToString());
            }
            else if (Convert.ToInt32(status.Value) < 3)
            {
                // Checks that at least one lot is on the order; ExecuteScalar gives "1" when one
                // exists and null otherwise.
                SqlCommand cmd = new SqlCommand("SELECT TOP 1 '1' FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", cn);
                setparametro(cmd, "@ordem", queryorder);
                setparametro(cmd, "@coligada", globalcoligada);
                string result = (string)cmd.ExecuteScalar();
                if (result != "1")
                {
                    cn.Close();
                    Response.Redirect(Request.Url.ToString());
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Antes de iniciar o apontamento, você deve selecionar as chapas e os produtos gerados !').css('width','500px')", true);
                }
                else
                {
                    // insereitmordem opens its own connection while this one stays open; on false
                    // the method returns without redirecting, so the warning insereitmordem
                    // registered reaches the browser.
                    if (!insereitmordem()) { cn.Close(); return; }//INSERE OS ITENS DA OP
                    SqlCommand cmdorder = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", cn);
                    setparametro(cmdorder, "@ordem", queryorder);
                    setparametro(cmdorder, "@coligada", globalcoligada);
                    cmdorder.ExecuteNonQuery();
                    cn.Close();
                    Response.Redirect(Request.Url.ToString());
                }
            }
        }
        /// <summary>
        /// Creates one KITEMORDEM row per distinct structure among the order's slabs, numbered 1,
        /// 2, 3… in the order the rows are read, in one transaction. If one insert fails, the items
        /// inserted before it are rolled back and false tells the caller to leave the status as it is.
        /// </summary>
        protected bool insereitmordem()
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string op = Request.QueryString["order"];
            int iditem = 1;
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            cn.Open();
            // Grouping on CODESTRUTURA gives each structure once, however many lots share it.
            SqlCommand cmd = new SqlCommand("SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada GROUP BY CODESTRUTURA", cn);
            setparametro(cmd, "@ordem", op);
            setparametro(cmd, "@coligada", globalcoligada);
            SqlDataReader currentorders = cmd.ExecuteReader();
            // Loading the reader into a DataTable reads all rows before the inserts start.
            DataTable tbcurrentorders = new DataTable();
            tbcurrentorders.Load(currentorders);

            if (tbcurrentorders.Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Antes de iniciar o apontamento, você deve selecionar as chapas e os produtos gerados !').css('width','500px')", true);
            }
            else
            {
                // Each insert is enlisted in tr through the command constructor, and the
                // transaction is committed only after every structure has been inserted.
                SqlTransaction tr = cn.BeginTransaction();
                foreach (DataRow row in tbcurrentorders.Rows)
                {
                    SqlCommand cmd1 = new SqlCommand(@"INSERT INTO KITEMORDEM (CODCOLIGADA, CODFILIAL, CODORDEM, IDITEMORDEM,CODESTRUTURA, CODMODELO, QTDEPERDAEFET, TIPOAPONTAMENTO) VALUES (@coligada,1,@ordem,@iditem,@codestrutura,'Base',0,4)", cn, tr);
                    setparametro(cmd1, "@coligada", Session["codcoligada"].ToString());
                    setparametro(cmd1, "@ordem", op);
                    // iditem starts at 1 and grows per structure, so structures A and B become
                    // items 1 and 2.
                    setparametro(cmd1, "@iditem", iditem);
                    setparametro(cmd1, "@codestrutura", row["CODESTRUTURA"].ToString());
                    try
                    {
                        cmd1.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        tr.Rollback();
                        cn.Close();
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(ex.Message.TrimEnd()) + "')", true);
                        return false;
                    }
                    iditem++;
                }
                tr.Commit();
            }
            cn.Close();
            return true;
        }
        /// <summary>
        /// Creates consumption rows from the rows that VWZALTATOR902 returns for this order, each
        /// with a new key, and marks the creator as 'Ficha'.
        /// </summary>
        protected void gerafichapadrao()
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string op = Request.QueryString["order"];

            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            cn.Open();
            // Each row the view returns for the order becomes one KATVORDEMMP row.
            SqlCommand cmd = new SqlCommand(@"SELECT * FROM VWZALTATOR902 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", cn);
            setparametro(cmd, "@ordem", op);
            setparametro(cmd, "@coligada", globalcoligada);
            SqlDataReader rowcons = cmd.ExecuteReader();

            DataTable tableconsume = new DataTable();
            tableconsume.Load(rowcons);
            foreach (DataRow rc in tableconsume.Rows)
            {
                string idmp = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                object idlote;
                // An empty IDLOTE becomes DBNull.Value rather than null, because setparametro
                // would turn null into an empty string; DBNull reaches SQL Server as NULL.
                if (rc["IDLOTE"].ToString() == "") idlote = DBNull.Value; else idlote = rc["IDLOTE"].ToString();
                SqlCommand cd = new SqlCommand("INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(@idlote,@qtdunitaria,1,'Base',0,0,@codestrutura,@idmp,@coligada,1,@ordem,@idproduto,@totalconsumo,getdate(),'Ficha')", cn);
                setparametro(cd, "@idlote", idlote);
                // Decimal commas in the unit and total quantities become dots before SQL Server
                // converts them.
                setparametro(cd, "@qtdunitaria", rc["QTDUNITARIA"].ToString().Replace(",", "."));
                setparametro(cd, "@codestrutura", rc["CODESTRUTURA"].ToString());
                setparametro(cd, "@idmp", idmp);
                setparametro(cd, "@coligada", globalcoligada);
                setparametro(cd, "@ordem", op);
                setparametro(cd, "@idproduto", rc["IDPRODUTO"].ToString());
                setparametro(cd, "@totalconsumo", rc["TOTALCONSUMO"].ToString().Replace(",", "."));
                cd.ExecuteNonQuery();
            }
            // The status rises to 3 once, after all rows are inserted; the inserts and this update
            // are separate statements without a transaction.
            SqlCommand cmdorder = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3", cn);
            setparametro(cmdorder, "@ordem", op);
            setparametro(cmdorder, "@coligada", globalcoligada);
            cmdorder.ExecuteNonQuery();
            cn.Close();
            dsConsumo.DataBind();
            UpdatePanel1.DataBind();
            UpdatePanel1.Update();
        }
        /// <summary>
        /// Sets both select parameters by position, the first to the order and the second to the
        /// company code, so their order in the data source must match.
        /// </summary>
        protected void dsCarga_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            string queryorder = Request.QueryString["order"];
            e.Command.Parameters[0].Value = queryorder;
            e.Command.Parameters[1].Value = Session["codcoligada"].ToString();
        }
        /// <summary>
        /// Same positional parameters as dsCarga_Selecting.
        /// </summary>
        protected void dsProdutoAcabado_Selecting(object sender, System.Web.UI.WebControls.SqlDataSourceSelectingEventArgs e)
        {
            string queryorder = Request.QueryString["order"];
            e.Command.Parameters[0].Value = queryorder;
            e.Command.Parameters[1].Value = Session["codcoligada"].ToString();
        }
        protected void listalote(object sender, EventArgs e)
        {
            string queryorder = Request.QueryString["order"];

        }
        protected void dpAcabado_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// When a product is picked, its COMPRIMENTO and LARGURA (the latter shown in the altura
        /// box) are read, each only when above zero. With a length found, both boxes are filled and
        /// made read-only; otherwise both are cleared and made editable.
        /// </summary>
        protected void DropDownList6_SelectedIndexChanged(object sender, EventArgs e)
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            cn.Open();
            SqlCommand cmd = new SqlCommand("SELECT top 1 CAST(COMPRIMENTO AS VARCHAR) FROM TPRD(NOLOCK) WHERE COMPRIMENTO>0 AND " +
                " IDPRD=@idprd AND CODCOLIGADA=@coligada", cn);
            setparametro(cmd, "@idprd", DropDownList6.SelectedValue);
            setparametro(cmd, "@coligada", Session["codcoligada"].ToString());
            // ExecuteScalar returns null when no row matches, and a null width is concatenated
            // into the script as an empty string.
            string comprimento = (string)cmd.ExecuteScalar();

            cmd.CommandText = "SELECT top 1 CAST(LARGURA AS VARCHAR) FROM TPRD(NOLOCK) WHERE LARGURA>0 AND " +
                " IDPRD=@idprd AND CODCOLIGADA=@coligada";
            string altura = (string)cmd.ExecuteScalar();
            cn.Close();

            if (comprimento != null && comprimento != "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "$('#comprimento').val('" + comprimento + "');$('#altura').val('" + altura + "');$('#comprimento').attr('readonly','true');$('#altura').attr('readonly','true');", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "$('#comprimento').val('');$('#altura').val('');$('#comprimento').removeAttr('readonly');$('#altura').removeAttr('readonly');", true);
            }


        }
        /// <summary>
        /// Adds a produced-piece row for the product in DropDownList6 with the length, height and
        /// unit count typed by the user; only the unit count is checked for being filled in.
        /// </summary>
        protected void inserepa(object sender, EventArgs e)
        {
            int ok = 1;

            if (qtdund.Text == "") ok = 0;


            if (ok == 0)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "msg", "toastr.warning('Informe a Quantidade de Unidades !')", true);
            }
            else
            {
                string codordem = Request.QueryString["order"];
                string idlotea = "0";
                string codbobina = "";
                string idprd = DropDownList6.SelectedValue;
                string qtdd = "0";
                string qtdunds = qtdund.Text;
                string codestrutura = "";
                DAO dao = new DAO();

                SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                cn.Open();
                SqlCommand cmd = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", cn);
                setparametro(cmd, "@ordem", Request.QueryString["order"]);
                setparametro(cmd, "@coligada", globalcoligada);
                string codestrutura1 = (string)cmd.ExecuteScalar();
                if (codestrutura1 == null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "alert('Chapas não atreladas a nenhuma Ficha-Técnica');", true);
                }
                else
                {
                    // IDLOTEORIGEM 0 and IDITEMORDEM 1 are concatenated into the SQL text; IDLOTE
                    // and QTD start at 0, and QTD is computed by the next statement.
                    SqlCommand cd = new SqlCommand(@"INSERT INTO ZKITEMPA (IDLOTEORIGEM, IDITEMORDEM, CODCOLIGADA,IDPRD,CODORDEM, CODESTRUTURA, IDLOTE, QTD,COMPRIMENTO, ALTURA, QTDUND,  NUMEROLOTE )  VALUES ("
                        + idlotea + ", " +
                        "1" + ", " +
                        "@coligada, " +
                        "@idprd, " +
                        "@ordem," +
                        "@codestrutura, " +
                        "0, 0," +
                        "@comprimento, " +
                        "@altura," +
                        "@qtdund," +
                        "null)", cn);
                    setparametro(cd, "@coligada", Session["codcoligada"].ToString());
                    setparametro(cd, "@idprd", idprd);
                    setparametro(cd, "@ordem", codordem);
                    setparametro(cd, "@codestrutura", codestrutura1);
                    setparametro(cd, "@comprimento", comprimento.Text.Replace(",", "."));
                    setparametro(cd, "@altura", altura.Text.Replace(",", "."));
                    setparametro(cd, "@qtdund", qtdunds);

                    try
                    {
                        cd.ExecuteNonQuery();
                        // Recomputes QTD for every ZKITEMPA row of the order, not just the new
                        // one, as length times height times units rounded to three places: 1.2 ×
                        // 0.6 × 10 gives 7.200.
                        cd.CommandText = "UPDATE ZKITEMPA SET QTD=ROUND((COMPRIMENTO*ALTURA)*QTDUND,3) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada";
                        cd.ExecuteNonQuery();
                        cn.Close();
                        dsCarga.DataBind();
                        GridView5.DataBind();
                        updatepanel12.DataBind();
                        updatepanel12.Update();
                    }
                    catch (Exception ex)
                    {
                        // On any failure the connection is closed and the database message is
                        // shown, JavaScript-encoded, as a warning; an error in the second
                        // statement leaves the inserted row in place.
                        cn.Close();
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');", true);
                    }

                }//if codestrutura


            }
        }

        /// <summary>
        /// Deletes the produced-piece row whose ID is the button's CommandArgument, limited to this
        /// order and company, and refreshes the grid without checking the row count.
        /// </summary>
        protected void removepa(object sender, EventArgs e)
        {

            Button bt = (Button)sender;
            string queryorder = Request.QueryString["order"];
            string idpa = bt.CommandArgument;
            SqlConnection scon = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            scon.Open();
            SqlCommand scmd = new SqlCommand("DELETE FROM ZKITEMPA WHERE ID=@id AND CODORDEM=@ordem AND CODCOLIGADA=@coligada", scon);
            setparametro(scmd, "@id", idpa);
            setparametro(scmd, "@ordem", queryorder);
            setparametro(scmd, "@coligada", globalcoligada);
            int rec = scmd.ExecuteNonQuery();
            scon.Close();
            dsCarga.DataBind();
            GridView5.DataBind();
            updatepanel12.DataBind();
            updatepanel12.Update();
            
        }
        /// <summary>
        /// Lists the TMOV movements of the order, both those linked through KMOVESTOQUE.IDMOV and
        /// the one named in KORDEM.IDMOVNFT. UNION ALL keeps a movement twice if it is linked both
        /// ways, and the ORDER BY sorts the combined rows by IDMOV, highest first.
        /// </summary>
        protected void buscamov(object sender, EventArgs e)
        {
            string codordem = Request.QueryString["order"];
            dsMov.SelectCommand = @"SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV,USUARIOCRIACAO,
                                        (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME 
                                               FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @coligada AND IDMOV IN(SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @ordem) 
  UNION ALL
  SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO, 
         (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV = TMOV.CODTMV AND CODCOLIGADA = TMOV.CODCOLIGADA) NOME 
    FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @coligada AND IDMOV IN(SELECT IDMOVNFT FROM KORDEM(NOLOCK) 
      WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @ordem) 
      ORDER BY IDMOV DESC";
            setparametro(dsMov, "coligada", Session["codcoligada"].ToString());
            setparametro(dsMov, "ordem", codordem);
            dsMov.DataBind();
            tablemov.DataBind();
            UpdatePanelMov.DataBind();
            UpdatePanelMov.Update();

        }

        /// <summary>
        /// Saves a quantity typed into a form field named "Z@" plus the lot id, e.g. "Z@57" for lot
        /// 57. Request looks in the query string, form, cookies and server variables, and a missing
        /// field gives null, so Replace would throw.
        /// </summary>
        protected void changeqtd(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            string queryorder = Request.QueryString["order"];
            string idlote = bt.CommandArgument;

            string newqtd = Request["Z@" + idlote];

            SqlConnection scon = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            scon.Open();

            SqlCommand scmd = new SqlCommand("UPDATE KATVORDEMMP SET QUANTIDADE=@qtd WHERE IDLOTE=@idlote AND CODORDEM=@ordem AND CODCOLIGADA=@coligada", scon);
            // The same value, with a decimal comma turned into a dot, is written to
            // KATVORDEMMP.QUANTIDADE and then to ZKITEMMP.QTDE for the lot on this order; nothing
            // is rebound afterwards.
            setparametro(scmd, "@qtd", newqtd.Replace(",", "."));
            setparametro(scmd, "@idlote", idlote);
            setparametro(scmd, "@ordem", queryorder);
            setparametro(scmd, "@coligada", globalcoligada);
            int rec = scmd.ExecuteNonQuery();
            scmd.CommandText = "UPDATE ZKITEMMP SET QTDE=@qtd WHERE IDLOTE=@idlote AND CODORDEM=@ordem AND CODCOLIGADA=@coligada";
            rec = scmd.ExecuteNonQuery();
            scon.Close();
        }

        protected void GridView5_RowDataBound(object sender, GridViewRowEventArgs e)
        {

        }

        protected void GridView5_DataBound(object sender, EventArgs e)
        {

        }

        protected void gerachapas(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A null value becomes an empty string, so AddWithValue never receives null, while
        /// DBNull.Value passes through and reaches SQL Server as NULL. AddWithValue infers the type
        /// from the value, so strings such as "2.5" are sent as text and converted by SQL Server to
        /// the column type.
        /// </summary>
        private static void setparametro(SqlCommand cmd, string nome, object valor)
        {
            if (valor == null) valor = "";
            // Overwriting an existing parameter lets one command be reused across several
            // CommandText values that use the same names.
            if (cmd.Parameters.Contains(nome))
                cmd.Parameters[nome].Value = valor;
            else
                cmd.Parameters.AddWithValue(nome, valor);
        }

        /// <summary>
        /// Stores the value as text in the DefaultValue of a named select parameter, with null
        /// becoming "".
        /// </summary>
        private static void setparametro(SqlDataSource ds, string nome, object valor)
        {
            string texto = valor == null ? "" : valor.ToString();
            // Relies on the collection's name indexer returning null for a missing name, so the
            // first call adds the parameter and later calls only change its value.
            if (ds.SelectParameters[nome] == null)
            {
                Parameter p = new Parameter(nome);
                // With ConvertEmptyStringToNull off, an empty search or session value is sent as
                // an empty string rather than NULL.
                p.ConvertEmptyStringToNull = false;
                p.DefaultValue = texto;
                ds.SelectParameters.Add(p);
            }
            else
                ds.SelectParameters[nome].DefaultValue = texto;
        }
    }
}
