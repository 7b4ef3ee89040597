/*
 * Serves the edit screen for one sawing order, identified by the "order" query-string value, where
 * "-1" means a new order. Page_Load gates access, requires a company code in the session and seeds
 * client variables. Each postback handler opens its own SqlConnection from the "stoneconnection"
 * string, runs its SQL, closes the connection, then rebinds a data source and refreshes its
 * UpdatePanel. Blocks must be added first (ZKITEMMP), because consumption, labour and stop entries
 * take their CODESTRUTURA from the order's blocks, and those entries raise KORDEM.STATUS to 3 when
 * it is lower. geranft turns the order's stock movements into XML, posts it through the
 * RM_IwsDataServer proxy and stores the returned id in KORDEM.IDMOVNFT.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Zaltator.classes;
using Zaltator.wstotvs;
using System.Configuration;
using System.IO;
using System.Net;

namespace Zaltator
{
    public partial class serradaedit : System.Web.UI.Page
    {
        /// <summary>
        /// Company code copied from Session["codcoligada"] in Page_Load on every request. ASP.NET
        /// raises control events after Load, so the handlers below read it already filled and
        /// concatenate it straight into their SQL text.
        /// </summary>
        string globalcoligada = "";
        string globalfilial = "";
        /// <summary>
        /// Runs on every request, first load and postback alike, before any button handler.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The session user is upper-cased before the check; Convert.ToString turns a missing
            // session user into an empty string instead of throwing.
            Zaltator.classes.Security security = new Zaltator.classes.Security();
            if (!security.CheckUserPage(Convert.ToString(this.Session["user"]).ToUpper()))
            {
                Response.Clear();
                Response.Write("Usuário sem permissão para acessar este recurso !");
                // Ends the response here, so a user without permission gets only the message and
                // none of the code below runs.
                Response.End();
            }

            // Without a company code the page cannot build any of its queries, so the browser
            // window is told to close and loading stops.
            if (Session["codcoligada"]==null)
            {
                ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);
                return;
            }

            globalcoligada = Session["codcoligada"].ToString();
            // HeaderRow only exists after binding, so the grid is bound once here when no header
            // has been created yet; setting TableSection on a null header would throw.
            if (this.GridView2.HeaderRow == null) this.GridView2.DataBind();
            // Renders the header row inside a thead section rather than as an ordinary body row.
            this.GridView2.HeaderRow.TableSection = TableRowSection.TableHeader;
            // A new order on its first load gets a proposed order number; postbacks skip this so
            // the number is not drawn again.
            if (Request.QueryString["order"] == "-1" && !IsPostBack)
            {
                DAO dao = new DAO();
                // The key from NewKey is padded to six digits and joined to the last two digits of
                // the current year; a key of 42 gives "000042/" followed by those two digits.
                string novaord = dao.NewKey("KORDEM-1", "1", "K").ToString().PadLeft(6, '0') + "/" + DateTime.Today.Year.ToString().Substring(2, 2);
                this.Title = "Nova Serrada";
                // Publishes the proposed number and the session user as global script variables
                // for the page's client code.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var novaordem='" + novaord + "'; var geraluser='" + Session["user"] + "'", true);
            }
            if (Request.QueryString["order"] != "-1" && !IsPostBack)
            {
                // Existing orders only need the user variable; the order number already comes from
                // the query string.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var geraluser='" + Session["user"] + "'", true);
            }
        }

        /// <summary>
        /// Feeds the order code into the first select parameter of the consumption source; if
        /// "order" is absent from the query string, ToString throws.
        /// </summary>
        protected void dsConsumo_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = this.Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Same order-code binding as the consumption source, for the cost grid.
        /// </summary>
        protected void dsCusto_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = this.Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// For a new order the block source is given the literal "none" instead of "-1" as its
        /// order filter.
        /// </summary>
        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            if (this.Request.QueryString["order"].ToString() == "-1")
                e.Command.Parameters[0].Value = "none";
            else
                e.Command.Parameters[0].Value = this.Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Same order-code binding, for the labour grid.
        /// </summary>
        protected void dsMaoObra_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = this.Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Sets a named select parameter, adding it only when the source does not have it yet, so
        /// handlers that run on every postback never add duplicate parameters. For example, the
        /// second call with "FILTROORDEM" changes its DefaultValue instead of adding a second
        /// entry.
        /// </summary>
        private void defineparametro(SqlDataSource ds, string nome, string valor)
        {
            Parameter parametro = ds.SelectParameters[nome];
            if (parametro == null)
                ds.SelectParameters.Add(nome, valor);
            else
                parametro.DefaultValue = valor;
        }

        /// <summary>
        /// Deletes one consumption row whose id comes from the button's CommandArgument. The WHERE
        /// clause leaves rows with EFETIVADO other than 0 and rows created by gerafichapadrao
        /// (RECCREATEDBY 'Ficha') untouched.
        /// </summary>
        protected void removeitem(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string cod = this.Request.QueryString["order"];
            string param = btn.CommandArgument;
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            SqlCommand comand = new SqlCommand("DELETE FROM KATVORDEMMP WHERE IDATVORDEMMATERIAPRIMA=@IDATVORDEMMATERIAPRIMA AND EFETIVADO=0 AND RECCREATEDBY<>'Ficha' ",conn2);
            comand.Parameters.AddWithValue("@IDATVORDEMMATERIAPRIMA", param);
            // The affected-row count tells whether the filters let the delete happen: 0 means the
            // row was already effective, came from the standard sheet, or did not exist.
            int res = comand.ExecuteNonQuery();
            if (res == 0)
            {
                conn2.Close();
                this.Page.ClientScript.RegisterStartupScript(GetType(), "toastr_message", "toastr.warning('Baixas já efetivadas não podem ser excluídas !');", true);
            }
            else
            {
                conn2.Close();
                // Rebinding the source and updating UpdatePanel1 redraws the consumption list
                // without a full page reload.
                this.dsConsumo.DataBind();                
                //consumo
                this.UpdatePanel1.DataBind();
                this.UpdatePanel1.Update();
            }
        }
        /// <summary>
        /// Removes a block (the lot id comes from CommandArgument) from this order, and its
        /// consumption rows with it.
        /// </summary>
        protected void removebloco(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string cod = this.Request.QueryString["order"];
            string param = btn.CommandArgument;
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            // The subquery limits the delete to orders whose KORDEM.STATUS is 0, the status the
            // warning below calls CRIADA; for any other status nothing is deleted.
            SqlCommand comand = new SqlCommand("DELETE FROM ZKITEMMP WHERE IDLOTE=@IDLOTE AND CODORDEM=@CODORDEM and codcoligada=" + globalcoligada +" AND CODORDEM IN (SELECT CODORDEM FROM KORDEM(NOLOCK) WHERE STATUS=0 AND CODCOLIGADA=ZKITEMMP.CODCOLIGADA AND CODORDEM=ZKITEMMP.CODORDEM)", conn2);
            comand.Parameters.AddWithValue("@IDLOTE", param);
            comand.Parameters.AddWithValue("@CODORDEM", cod);
            int res = comand.ExecuteNonQuery();
            // The same command and its @IDLOTE and @CODORDEM parameters are reused; this second
            // delete runs only when the block row was actually removed, so a refused removal
            // leaves the consumption rows alone.
            comand.CommandText = "DELETE FROM KATVORDEMMP WHERE  IDLOTE=@IDLOTE AND CODORDEM=@CODORDEM and codcoligada=" + globalcoligada;
            if (res > 0) comand.ExecuteNonQuery();
            if (res == 0)
            {
                conn2.Close();
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Blocos só podem ser removidos de Serradas com status CRIADA !').css(\"width\",\"650px\");", true);
            }
            else
            {
                // After a removal the stored procedure SP_ZALTATOR003 is run with the company code
                // and lot id.
                SqlCommand comand2 = new SqlCommand("", conn2);                
                comand2.CommandText = "SP_ZALTATOR003";
                comand2.CommandType = CommandType.StoredProcedure;
                comand2.Parameters.AddWithValue("@CODCOLIGADA", Session["codcoligada"].ToString());
                comand2.Parameters.AddWithValue("@IDLOTE", param);
                try
                {
                    comand2.ExecuteNonQuery();
                }
                catch (Exception ex)
                {

                }                
                conn2.Close();
                this.dsBlocos.DataBind();
                this.updatepanel10.DataBind();
                this.updatepanel10.Update();
            }
        }
        /// <summary>
        /// Deletes every labour allocation with this CODMO on the order. It has no status check and
        /// refreshes the labour panel whether or not anything was deleted.
        /// </summary>
        protected void removemaoobra(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string cod = this.Request.QueryString["order"];
            string param = btn.CommandArgument;
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            SqlCommand comand = new SqlCommand("DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@CODORDEM AND CODMO=@CODMO AND CODCOLIGADA="+ globalcoligada, conn2);
            comand.Parameters.AddWithValue("@CODORDEM", cod);
            comand.Parameters.AddWithValue("@CODMO", param);
            comand.ExecuteNonQuery();
            conn2.Close();
            this.dsMaoObra.DataBind();
            this.UpdatePanel5.DataBind();
            this.UpdatePanel5.Update();
        }
        /// <summary>
        /// CommandArgument holds "reason;start", split on ';'. An argument without ';' makes
        /// arr_aux[1] throw.
        /// </summary>
        protected void removeparada(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string cod = this.Request.QueryString["order"];
            string[] arr_aux = btn.CommandArgument.Split(';');
            string param = arr_aux[0];
            string param2 = arr_aux[1];
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            // The start text is parsed with the current culture and formatted as "yyyyMMdd
            // HH:mm:ss", so a stop that began at 08:05 is matched as "yyyyMMdd 08:05:00", with its
            // date digits, against DTHRINICIO.
            DateTime dt1 = Convert.ToDateTime(param2);
            SqlCommand comand = new SqlCommand("DELETE FROM KPARADAATV WHERE CODORDEM=@CODORDEM AND CODRAZAO=@CODRAZAO AND DTHRINICIO=@DTHRINICIO", conn2);
            comand.Parameters.AddWithValue("@CODORDEM", cod);
            comand.Parameters.AddWithValue("@CODRAZAO", param);
            comand.Parameters.AddWithValue("@DTHRINICIO", dt1.ToString("yyyyMMdd HH:mm:ss"));
            comand.ExecuteNonQuery();
            conn2.Close();
            this.dsParada.DataBind();
            this.UpdatePanel8.DataBind();
            this.UpdatePanel8.Update();
        }
        /// <summary>
        /// Adds a manual consumption entry for the product chosen in DropDownList1. It needs the
        /// order's blocks to belong to an active standard structure, and it raises the order to
        /// status 3.
        /// </summary>
        protected void insereitem(object sender, EventArgs e)
        {
            DAO dao = new DAO();

            string usuario = this.Session["user"].ToString();
            string cod = this.Request.QueryString["order"];
            // A new IDATVORDEMMATERIAPRIMA key is drawn before the quantity is checked.
            string param = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
            string param2 = "0";
            // A decimal comma is turned into a point so SQL Server can convert it: "1,5" is sent
            // as "1.5".
            string param3 = this.qtdconsumo.Text.Replace(",", ".");
            param2 = this.DropDownList1.SelectedValue;
            if (param3 == null || param3=="")
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Informe a quantidade do produto !');", true);
            else
            {
                SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                // Finds the first structure with FINALIDADE=1 and STATUSESTR=1 that has one of the
                // order's block products among its components; that structure code becomes
                // CODESTRUTURA of the new row.
                SqlCommand command2 = new SqlCommand("SELECT TOP 1 A.CODESTRUTURA FROM KCOMPONENTE A(NOLOCK), KESTRUTURA B(NOLOCK) WHERE B.FINALIDADE=1 AND  A.CODESTRUTURA=B.CODESTRUTURA AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.IDPRODUTO IN(SELECT IDPRD FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=A.CODCOLIGADA AND B.STATUSESTR=1) AND A.CODCOLIGADA="+ globalcoligada, conn2);
                command2.Parameters.AddWithValue("@CODORDEM", cod);
                conn2.Open();
                
                // ExecuteScalar returns null when no such structure exists, which leads to the
                // alert below.
                string resp = (string)command2.ExecuteScalar();
                if (resp==null)
                {
                    conn2.Close();
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "alert('Os Blocos desta Serrada não são componentes de nenhuma Ficha-Técnica');", true);                    
                }                
                else
                {
                    // INSERT ... SELECT TOP 1 takes IDATIVIDADE from the first KATVORDEM row for
                    // the structure. If the order has no activity for it, zero rows are inserted
                    // and no error is raised.
                    SqlCommand comand = new SqlCommand("INSERT INTO KATVORDEMMP (QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) SELECT TOP 1  0,IDATVORDEM,'Base',0,0,'"+resp+"'," + param + "," + globalcoligada + ",1,@CODORDEM,@IDPRODUTO,@QUANTIDADE,getdate(),@USUARIO FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODESTRUTURA='"+resp +"' AND CODCOLIGADA="+ Session["codcoligada"].ToString(), conn2);
                    comand.Parameters.AddWithValue("@CODORDEM", cod);
                    comand.Parameters.AddWithValue("@IDPRODUTO", param2);
                    comand.Parameters.AddWithValue("@QUANTIDADE", param3);
                    comand.Parameters.AddWithValue("@USUARIO", usuario);
                    comand.ExecuteNonQuery();
                    // Reuses the bound @CODORDEM. "AND STATUS<3" only raises the status, so an
                    // order already at 3 or above keeps its status.
                    comand.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + globalcoligada + " AND STATUS<3";
                    comand.ExecuteNonQuery();
                    conn2.Close();
                    this.dsConsumo.DataBind();                    
                    this.UpdatePanel1.DataBind();
                    this.UpdatePanel1.Update();
                }
            }
        }
        /// <summary>
        /// Records one labour allocation for the worker code chosen in DropDownList2, between the
        /// modal's start and end times.
        /// </summary>
        protected void inseremaoobra(object sender, EventArgs e)
        {
            DAO dao = new DAO();

            string usuario = this.Session["user"].ToString();
            string cod = this.Request.QueryString["order"];
            string param2 = "0";
            string param3 = this.modaldthrinicio.Text;
            string param4 = this.modaldthrfinal.Text;
            string param5 = this.DropDownList2.SelectedValue;
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);        
            // The first block row of the order provides CODESTRUTURA; with no blocks, the user is
            // told to add them and the window is closed.
            SqlCommand command2 = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + globalcoligada, conn2);
            command2.Parameters.AddWithValue("@CODORDEM", cod);
            conn2.Open();
            string resp = (string)command2.ExecuteScalar();
            if (resp==null)
            {
                conn2.Close();
                this.Page.ClientScript.RegisterStartupScript(GetType(), "toastr_message", "alert('Insira os Blocos da Serrada antes de iniciar o apontamento !').css('width','400px');", true);
                this.Page.ClientScript.RegisterStartupScript(GetType(), "Fechar", "window.close()", true);
            }
            else
            {
                // IDATVORDEM is written as 0 (param2) and INDICEPROCESSO as 0; CODFILIAL is always
                // 1.
                SqlCommand comand = new SqlCommand("INSERT INTO KMAOOBRAALOC (CODMO,CODMODELO,EFETIVADO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, INDICEPROCESSO, DTHRINICIAL,DTHRFINAL, RECCREATEDON, RECCREATEDBY) VALUES(@CODMO,'Base',0,'"+resp+"'," + param2 + "," + globalcoligada + ",1,@CODORDEM,0,@DTHRINICIAL,@DTHRFINAL,getdate(),@USUARIO)", conn2);
                comand.Parameters.AddWithValue("@CODMO", param5);
                comand.Parameters.AddWithValue("@CODORDEM", cod);
                // Start and end texts are parsed with the current culture; text that is not a date
                // makes Convert.ToDateTime throw.
                comand.Parameters.AddWithValue("@DTHRINICIAL", Convert.ToDateTime(param3).ToString("yyyyMMdd HH:mm:ss"));
                comand.Parameters.AddWithValue("@DTHRFINAL", Convert.ToDateTime(param4).ToString("yyyyMMdd HH:mm:ss"));
                comand.Parameters.AddWithValue("@USUARIO", usuario);
                comand.ExecuteNonQuery();
                // Raises the order to status 3 only when it is below 3, as the other entry
                // handlers do.
                comand.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + globalcoligada + " AND STATUS<3";
                comand.ExecuteNonQuery();
                conn2.Close();
                this.dsMaoObra.DataBind();
                this.UpdatePanel5.DataBind();
                this.UpdatePanel5.Update();
            }
        }
        /// <summary>
        /// Records a stop with the reason from DropDownList3, start and end times and a note, for
        /// the order's first block structure.
        /// </summary>
        protected void insereparada(object sender, EventArgs e)
        {
            DAO dao = new DAO();

            string usuario = this.Session["user"].ToString();
            string cod = this.Request.QueryString["order"];
            string param2 = "0";
            string param3 = dthrparadainicio.Text;
            string param4 = dthrparadafim.Text;
            string param5 = DropDownList3.SelectedValue;
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand command2 = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + globalcoligada, conn2);
            command2.Parameters.AddWithValue("@CODORDEM", cod);
            conn2.Open();
            string resp = (string)command2.ExecuteScalar();
            if (resp==null)
            {
                conn2.Close();
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Insira os Blocos da Serrada antes de iniciar o apontamento !');", true);
            }
            else
            {
                // IDATVORDEM is written as 1 and CODFILIAL as 1; the structure comes from the
                // ZKITEMMP lookup above.
                SqlCommand comand = new SqlCommand("INSERT INTO KPARADAATV (OBSERVACAO, CODRAZAO,CODMODELO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, DTHRINICIO,DTHRFIM, RECCREATEDON, RECCREATEDBY) VALUES(@OBSERVACAO,@CODRAZAO,'Base','"+resp+"',1," + globalcoligada + ",1,@CODORDEM,@DTHRINICIO,@DTHRFIM,getdate(),@USUARIO)", conn2);
                comand.Parameters.AddWithValue("@OBSERVACAO", observacaoparada.Text);
                comand.Parameters.AddWithValue("@CODRAZAO", param5);
                comand.Parameters.AddWithValue("@CODORDEM", cod);
                // The start is formatted with InvariantCulture; the end uses the current culture.
                comand.Parameters.AddWithValue("@DTHRINICIO", Convert.ToDateTime(param3).ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture));
                comand.Parameters.AddWithValue("@DTHRFIM", Convert.ToDateTime(param4).ToString("yyyyMMdd HH:mm:ss"));
                comand.Parameters.AddWithValue("@USUARIO", usuario);
                comand.ExecuteNonQuery();
                // Raises the order to status 3 only when it is below 3.
                comand.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + globalcoligada + " AND STATUS<3";
                comand.ExecuteNonQuery();
                conn2.Close();
                this.dsMaoObra.DataBind();
                this.UpdatePanel8.DataBind();
                this.UpdatePanel8.Update();
            }
        }
        /// <summary>
        /// Points dsEditParada's first select parameter at the stop id in CommandArgument and binds
        /// it, which fills the edit form used by editaparada.
        /// </summary>
        protected void showeditparada(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string param = btn.CommandArgument;
            this.dsEditParada.SelectParameters[0].DefaultValue = param;
            this.dsEditParada.DataBind();
        }
        /// <summary>
        /// Saves the edit form over the stop identified by the id in paradaidparadaatv; the update
        /// does not filter on the order code.
        /// </summary>
        protected void editaparada(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string usuario = this.Session["user"].ToString();
            string cod = this.Request.QueryString["order"];
            string param5 = DropDownList5.SelectedValue;
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            // The modification stamp comes from getdate() on the server and the session user.
            SqlCommand comand = new SqlCommand("UPDATE KPARADAATV SET CODRAZAO=@CODRAZAO,OBSERVACAO= @OBSERVACAO, " +
                "DTHRINICIO=@DTHRINICIO, " +
                "DTHRFIM=@DTHRFIM, " +
                "RECMODIFIEDON=getdate(),RECMODIFIEDBY=@USUARIO WHERE IDPARADAATV=@IDPARADAATV", conn2);
            comand.Parameters.AddWithValue("@CODRAZAO", param5);
            comand.Parameters.AddWithValue("@OBSERVACAO", paradaobservacao.Text);
            comand.Parameters.AddWithValue("@DTHRINICIO", Convert.ToDateTime(paradadthrinicio.Text).ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture));
            comand.Parameters.AddWithValue("@DTHRFIM", Convert.ToDateTime(paradadthrfim.Text).ToString("yyyyMMdd HH:mm:ss"));
            comand.Parameters.AddWithValue("@USUARIO", usuario);
            comand.Parameters.AddWithValue("@IDPARADAATV", paradaidparadaatv.Text);
            comand.ExecuteNonQuery();
            conn2.Close();
            this.dsMaoObra.DataBind();
            this.UpdatePanel8.DataBind();
            this.UpdatePanel8.Update();            
        }
        /// <summary>
        /// Binds the stop grid to the current order code; a missing "order" value throws.
        /// </summary>
        protected void dsParada_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = this.Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Fills the block picker with lots that can still be added to this order.
        /// </summary>
        protected void listabloco(object sender, EventArgs e)
        {
            string cod = this.Request.QueryString["order"];
            // The query is rebuilt on each call. It keeps lots at the session's filial and
            // industry location with SALDOFISICO2 above 0.5, a description starting with "BLOCO",
            // an RG equal to the search text, and excludes lots already in ZKITEMMP for this
            // order. Each entry reads "RG - description - net quantity M3".
            this.dsAptBloco.SelectCommand = "SELECT Z.IDLOTE,  RGLOTE +' - '+DESCRICAOLOTE+' - '+cast(coalesce(z.QUANTIDADELIQUIDA,0) AS VARCHAR)+' M3' BLOCO \r\n                 FROM ZLOTEPRDCOMPL Z(NOLOCK)\r\n                 JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=" + this.Session["codfilial"] + " AND T.CODLOC='" + this.Session["codlocindustria"] + "' AND SALDOFISICO2>0.5 WHERE Z.CODCOLIGADA=" + globalcoligada + " AND DESCRICAOLOTE LIKE 'BLOCO%' AND RGLOTE=@FILTRORGLOTE AND Z.IDLOTE NOT IN(SELECT IDLOTE FROM ZKITEMMP(NOLOCK) WHERE CODCOLIGADA=" + globalcoligada + " AND CODORDEM=@FILTROORDEM) ";
            // Search text and order code go in as named parameters through defineparametro, so
            // repeated searches update rather than stack them.
            defineparametro(this.dsAptBloco, "FILTRORGLOTE", this.buscabloco.Text);
            defineparametro(this.dsAptBloco, "FILTROORDEM", cod);
            this.dsAptBloco.DataBind();
            this.dropdownpanel.DataBind();
            this.dropdownpanel.Update();
        }
        /// <summary>
        /// Lists this order's stock movements with QTDE above 0; listaentradas lists those below 0.
        /// Both show ABS(QTDE), share dsEntSai and UpdatePanel12, and the last one clicked decides
        /// what is shown.
        /// </summary>
        protected void listabaixas(object sender, EventArgs e)
        {
            string cod = this.Request.QueryString["order"];
            this.dsEntSai.SelectCommand = "SELECT TPRD.IDPRD, TPRD.CODUNDCONTROLE, CODIGOPRD, NOMEFANTASIA, \r\n            CODUNDCONTROLE, ABS(QTDE) QUANTIDADE, LOTE IDLOTE  \r\n             FROM KMOVESTOQUE A(NOLOCK)\r\n  JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA\r\n   WHERE A.CODORDEM=@FILTROORDEM AND QTDE>0 AND TPRD.CODCOLIGADA=" + this.Session["codcoligada"] + " ORDER BY NOMEFANTASIA";
            defineparametro(this.dsEntSai, "FILTROORDEM", cod);
            this.dsEntSai.DataBind();
            this.UpdatePanel12.DataBind();
            this.UpdatePanel12.Update();
        }
        protected void listaentradas(object sender, EventArgs e)
        {
            string cod = this.Request.QueryString["order"];
            this.dsEntSai.SelectCommand = "SELECT TPRD.IDPRD, TPRD.CODUNDCONTROLE, CODIGOPRD, NOMEFANTASIA, \r\n            CODUNDCONTROLE, ABS(QTDE) QUANTIDADE , lote idlote\r\n             FROM KMOVESTOQUE A(NOLOCK)\r\n  JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA\r\n   WHERE A.CODORDEM=@FILTROORDEM AND QTDE<0 AND TPRD.CODCOLIGADA=" + this.Session["codcoligada"] + " ORDER BY NOMEFANTASIA";
            defineparametro(this.dsEntSai, "FILTROORDEM", cod);
            this.dsEntSai.DataBind();
            this.UpdatePanel12.DataBind();
            this.UpdatePanel12.Update();
        }
        /// <summary>
        /// Adds a block to the order in four dependent steps: a ZKITEMMP row, the missing KATVORDEM
        /// activities for its structure, SP_ZALTATOR002, and a KATVORDEMMP consumption row. No
        /// transaction wraps them, so a failure in a later step leaves the earlier rows in place.
        /// </summary>
        protected void inserebloco(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string cod ="";
            // A new order has no code in the query string yet, so the code is read from the posted
            // "codordem" form field.
            if (Request.QueryString["order"] == "-1")
                cod = Request.Form["codordem"].ToString();
            else
                cod = this.Request.QueryString["order"];

            string param3 = this.DropDownList4.SelectedValue;
            string usuario = this.Session["user"].ToString();
            if (this.DropDownList4.SelectedValue == "")
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Selecione o Bloco !');", true);
            }
            else
            {
                SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                conn2.Open();
                // Looks up the active FINALIDADE=1 structure that lists the lot's product as a
                // component. @CODORDEM and @USUARIO are not used by this query; they are added now
                // because command2 and its parameters are reused by the inserts below.
                SqlCommand command2 = new SqlCommand("SELECT TOP 1 A.CODESTRUTURA FROM KCOMPONENTE A(NOLOCK), KESTRUTURA B(NOLOCK) WHERE B.FINALIDADE=1 AND  A.CODESTRUTURA=B.CODESTRUTURA AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.IDPRODUTO IN(SELECT top 1 IDPRD FROM TLOTEPRD(NOLOCK) WHERE CODCOLIGADA=B.CODCOLIGADA AND IDLOTE=@IDLOTE) AND B.STATUSESTR=1 AND A.CODCOLIGADA="+ this.Session["codcoligada"].ToString(), conn2);               
                command2.Parameters.AddWithValue("@IDLOTE", param3);
                command2.Parameters.AddWithValue("@CODORDEM", cod);
                command2.Parameters.AddWithValue("@USUARIO", usuario);
                string resp = (string)command2.ExecuteScalar();
                if (resp==null || resp=="")
                {
                    conn2.Close();
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Este Bloco não está presente como Matéria-Prima em nenhuma Ficha-Técnica Ativa !').css(\"width\",\"850px\")", true);                    
                }
                else
                {
                    command2.CommandText = "SELECT TOP 1 IDPRD FROM TLOTEPRD(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=" + this.Session["codcoligada"].ToString();
                    // The lot's product id. It is concatenated into the following statements, and
                    // a lot with no TLOTEPRD row makes ToString throw.
                    string prod = command2.ExecuteScalar().ToString();
                    // Blank sheet counts are stored as "0"; the text boxes themselves are changed,
                    // so the zeros also show after the postback.
                    if (qtdchapa1.Text == "")
                        qtdchapa1.Text = "0";
                    if (qtdchapa2.Text == "")
                        qtdchapa2.Text = "0";
                    if (qtdchapa3.Text == "")
                        qtdchapa3.Text = "0";
                    if (qtdchapa4.Text == "")
                        qtdchapa4.Text = "0";
                    // Thicknesses are read from raw form fields rather than server controls and
                    // may be null when the browser does not post them.
                    string esp1 = Request.Form["espchapa1"];
                    string esp2 = Request.Form["espchapa2"];
                    string esp3 = Request.Form["espchapa3"];
                    string esp4 = Request.Form["espchapa4"];
                    command2.CommandText = "INSERT INTO ZKITEMMP (CODESTRUTURA, CODCOLIGADA,CODFILIAL, CODORDEM, IDLOTE,IDPRD, IDITEMORDEM, QTDCHAPA1, QTDCHAPA2, QTDCHAPA3, QTDCHAPA4, ESPCHAPA1, ESPCHAPA2, ESPCHAPA3, ESPCHAPA4) VALUES ('" + resp + "'," + this.Session["codcoligada"].ToString() + ",1,@CODORDEM,@IDLOTE," + prod + ",0 ,@QTDCHAPA1,@QTDCHAPA2,@QTDCHAPA3,@QTDCHAPA4,@ESPCHAPA1,@ESPCHAPA2,@ESPCHAPA3,@ESPCHAPA4 )";
                    command2.Parameters.AddWithValue("@QTDCHAPA1", qtdchapa1.Text);
                    command2.Parameters.AddWithValue("@QTDCHAPA2", qtdchapa2.Text);
                    command2.Parameters.AddWithValue("@QTDCHAPA3", qtdchapa3.Text);
                    command2.Parameters.AddWithValue("@QTDCHAPA4", qtdchapa4.Text);
                    command2.Parameters.AddWithValue("@ESPCHAPA1", esp1);
                    command2.Parameters.AddWithValue("@ESPCHAPA2", esp2);
                    command2.Parameters.AddWithValue("@ESPCHAPA3", esp3);
                    command2.Parameters.AddWithValue("@ESPCHAPA4", esp4);
                    
                    try
                    {
                        command2.ExecuteNonQuery();
                    }
                    catch (Exception exc)
                    {
                        // Apostrophes are removed so the database message can sit inside the
                        // single-quoted toastr script without ending the string.
                        string exc1 = exc.Message.Replace("'", "");
                        conn2.Close();
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + exc1 + "')", true);
                       return;
                    }
                    // Creates one KATVORDEM row per activity of the structure that the order does
                    // not yet have, comparing CODATIVIDADE+CODESTRUTURA. New ids continue after
                    // the order's current maximum in CODATIVIDADE order: with a maximum of 4 and
                    // two new activities, they get 5 and 6; with no rows yet, COALESCE starts them
                    // at 1. CODETAPA is the first row of KETAPA.
                    command2.CommandText = "INSERT INTO KATVORDEM (CODETAPA, CODATIVIDADE, CUSTOPERDAMP, ATVCANCELADA, IDATVORDEM, DTHRINICIOPREV, CODMODELO, CODESTRUTURA,CODESTRUTURAFEITA, CODCOLIGADA,CODFILIAL, CODORDEM, RECCREATEDON, RECMODIFIEDON, RECCREATEDBY, RECMODIFIEDBY)  SELECT (SELECT TOP 1 CODETAPA FROM KETAPA(NOLOCK)), CODATIVIDADE, 0,0,cast((select COALESCE(max(idatvordem),0) from katvordem(nolock) where codordem=@CODORDEM and codcoligada=" + globalcoligada + ") as integer)+cast(ROW_NUMBER() OVER( ORDER BY codatividade) as integer),GETDATE(),'Base',CODESTRUTURA, CODESTRUTURA," + globalcoligada + ",1,@CODORDEM, GETDATE(), GETDATE(),@USUARIO,@USUARIO FROM KCOMPONENTE(NOLOCK) WHERE CODCOLIGADA=" + globalcoligada + " AND CODESTRUTURA='" + resp + "' AND CODATIVIDADE+CODESTRUTURA NOT IN (SELECT CODATIVIDADE+CODESTRUTURA FROM KATVORDEM(NOLOCK) WHERE CODCOLIGADA=" + globalcoligada + " AND CODORDEM=@CODORDEM) GROUP BY CODATIVIDADE, CODESTRUTURA";
                    try
                    {
                        command2.ExecuteNonQuery();
                    }
                    catch (Exception exc)
                    {
                        string exc1=exc.Message.Replace("'", "");
                        conn2.Close();
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + exc1 + "')", true);
                        return;  
                    }                  
                    // SP_ZALTATOR002 runs with the company code and lot id once the block and its
                    // activities exist.
                    SqlCommand comand = new SqlCommand("", conn2);
                    comand.CommandText = "SP_ZALTATOR002";
                    comand.CommandType = CommandType.StoredProcedure;
                    comand.Parameters.AddWithValue("@CODCOLIGADA", Session["codcoligada"].ToString());
                    comand.Parameters.AddWithValue("@IDLOTE", param3);
                    try
                    {
                        comand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {

                    }

                    // A fresh key for the consumption row that ties the block to the order.
                    string param = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                    // The block's quantity is its QUANTIDADELIQUIDA from ZLOTEPRDCOMPL, and its
                    // activity is the first KATVORDEM row for the structure. The row leaves
                    // RECCREATEDBY as the user, so removeitem may delete it while it is not
                    // effective.
                    command2.CommandText = "INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) SELECT TOP 1 @IDLOTE,  0,IDATVORDEM,'Base',0,0,'" + resp + "'," + param + "," + globalcoligada + ",1,@CODORDEM," + prod + ",(select top 1  quantidadeliquida from zloteprdcompl(nolock) where idlote=@IDLOTE and codcoligada="+this.Session["codcoligada"].ToString()+"),getdate(),@USUARIO FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODESTRUTURA='" + resp + "' AND CODCOLIGADA=" + this.Session["codcoligada"].ToString();
                    try
                    {                        
                        command2.ExecuteNonQuery();                        
                        conn2.Close();
                        this.dsBlocos.DataBind();
                        this.updatepanel10.DataBind();
                        this.updatepanel10.Update();
                        // Clears the client-side fields and empties DropDownList4, so the next
                        // block has to be searched for again.
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "$('#chapa15cm').val('');$('#chapa2cm').val('');$('#chapa3cm').val('');$('#buscabloco').val('');$('#DropDownList4').val('');$('#DropDownList4').empty();", true);
                    }
                    catch (Exception exc)
                    {
                        string exc1 = exc.Message.Replace("'", "");
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('"+exc1+"')", true);
                        conn2.Close();
                    }

                }
            }
        }
        /// <summary>
        /// Saves changed sheet counts and thicknesses for one block already on the order; the lot
        /// id comes from the hidden field idblocoalterado. There is no status check.
        /// </summary>
        protected void reconfigurabloco(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string cod = "";
            if (Request.QueryString["order"] == "-1")
                cod = Request.Form["codordem"].ToString();
            else
                cod = this.Request.QueryString["order"];
            string param3 = idblocoalterado.Value;
            string usuario = this.Session["user"].ToString();            
                SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                conn2.Open();
                SqlCommand command2 = new SqlCommand("", conn2);
                // Blank counts become "0", as in inserebloco.
                if (qtdchapa1b.Text == "")
                    qtdchapa1b.Text = "0";
                if (qtdchapa2b.Text == "")
                    qtdchapa2b.Text = "0";
                if (qtdchapa3b.Text == "")
                    qtdchapa3b.Text = "0";
                if (qtdchapa4b.Text == "")
                    qtdchapa4b.Text = "0";
                string esp1 = Request.Form["espchapa1b"];
                string esp2 = Request.Form["espchapa2b"];
                string esp3 = Request.Form["espchapa3b"];
                string esp4 = Request.Form["espchapa4b"];
                // The update is scoped to the order, lot and session company, so it changes at
                // most that block's row.
                command2.CommandText = "UPDATE ZKITEMMP SET QTDCHAPA1=@QTDCHAPA1, QTDCHAPA2=@QTDCHAPA2, QTDCHAPA3=@QTDCHAPA3, QTDCHAPA4=@QTDCHAPA4, ESPCHAPA1=@ESPCHAPA1, ESPCHAPA2=@ESPCHAPA2, ESPCHAPA3=@ESPCHAPA3, ESPCHAPA4=@ESPCHAPA4   WHERE CODORDEM=@CODORDEM AND IDLOTE=@IDLOTE AND CODCOLIGADA="+this.Session["codcoligada"].ToString();
                command2.Parameters.AddWithValue("@QTDCHAPA1", qtdchapa1b.Text);
                command2.Parameters.AddWithValue("@QTDCHAPA2", qtdchapa2b.Text);
                command2.Parameters.AddWithValue("@QTDCHAPA3", qtdchapa3b.Text);
                command2.Parameters.AddWithValue("@QTDCHAPA4", qtdchapa4b.Text);
                command2.Parameters.AddWithValue("@ESPCHAPA1", esp1);
                command2.Parameters.AddWithValue("@ESPCHAPA2", esp2);
                command2.Parameters.AddWithValue("@ESPCHAPA3", esp3);
                command2.Parameters.AddWithValue("@ESPCHAPA4", esp4);
                command2.Parameters.AddWithValue("@CODORDEM", cod);
                command2.Parameters.AddWithValue("@IDLOTE", param3);
                    try
                {
                        command2.ExecuteNonQuery();
                        conn2.Close();
                        this.dsBlocos.DataBind();
                        this.updatepanel10.DataBind();
                        this.updatepanel10.Update();
                    }
                    catch (Exception exc)
                    {
                    string exc1 = exc.Message.Replace("'", "");
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('"+exc1+"')", true);
                    conn2.Close();
                    }                
        }
        /// <summary>
        /// Advances the order according to the hidden "status" field. "3" sets KORDEM.STATUS to 5.
        /// A value below 3 first creates the KITEMORDEM rows and then sets 3. Any other value does
        /// nothing. A non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        protected void concluirserrada(object sender, EventArgs e)
        {
            string cod = this.Request.QueryString["order"];
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            if (status.Value == "3")
            {
                SqlCommand comand = new SqlCommand("UPDATE KORDEM SET STATUS=5 WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + globalcoligada, conn2);
                comand.Parameters.AddWithValue("@CODORDEM", cod);
                comand.ExecuteNonQuery();
                conn2.Close();                
                // Redirecting to the same URL reloads the page so it shows the new status.
                Response.Redirect(Request.Url.ToString());
            }
            else if (Convert.ToInt32(status.Value)<3)
            {
                // insereitmordem uses its own connection and shows its own warning; on failure
                // this order's status is left unchanged.
                if (!insereitmordem()) { conn2.Close(); return; }
                SqlCommand comand = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + globalcoligada, conn2);
                comand.Parameters.AddWithValue("@CODORDEM", cod);
                comand.ExecuteNonQuery();
                conn2.Close();                
                Response.Redirect(Request.Url.ToString());
            }
            
        }
        /// <summary>
        /// Creates one KITEMORDEM row per distinct block structure of the order, numbering
        /// IDITEMORDEM from 1. Returns false after rolling back when any insert fails, and true
        /// otherwise. An order without blocks commits nothing and still returns true.
        /// </summary>
        protected bool insereitmordem()
        {
            DAO dao = new DAO();
            string usuario = this.Session["user"].ToString();
            string cod = this.Request.QueryString["order"];
            int sequencial = 1;
            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            SqlCommand command2 = new SqlCommand("SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA="+globalcoligada+" GROUP BY CODESTRUTURA", conn2);
            command2.Parameters.AddWithValue("@CODORDEM", cod);
            SqlDataReader resp2 = command2.ExecuteReader();
            DataTable tbl2 = new DataTable();
            // All structure codes are loaded into a DataTable before the transaction starts, so
            // the inserts below run only after the reader has finished with the connection.
            tbl2.Load(resp2);
            SqlTransaction tr = conn2.BeginTransaction();
            foreach (DataRow linha2 in tbl2.Rows)
            {
                // Each insert joins the transaction tr; with structures X and Y the rows get
                // IDITEMORDEM 1 and 2, TIPOAPONTAMENTO 4 and QTDEPERDAEFET 0.
                SqlCommand comand = new SqlCommand("INSERT INTO KITEMORDEM (CODCOLIGADA, CODFILIAL, CODORDEM, IDITEMORDEM,CODESTRUTURA, CODMODELO, QTDEPERDAEFET, TIPOAPONTAMENTO) VALUES ("+Session["codcoligada"].ToString()+",1,@CODORDEM,"+sequencial.ToString()+",'"+linha2["CODESTRUTURA"]+"','Base',0,4)", conn2, tr);
                comand.Parameters.AddWithValue("@CODORDEM", cod);
                try
                {
                    comand.ExecuteNonQuery();
                }
                catch (Exception exc)
                {
                    // One failure undoes every row inserted so far, so the order never ends up
                    // with only some of its items.
                    tr.Rollback();
                    conn2.Close();
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('"+ToastText(exc.Message.TrimEnd())+"')", true);
                    return false;
                }
                sequencial++;
            }
            tr.Commit();
            conn2.Close();
            return true;
        }
        /// <summary>
        /// Writes the standard consumption rows from the view VWZALTATOR902 for this order, then
        /// raises the order to status 3 if it is lower.
        /// </summary>
        protected void gerafichapadrao()
        {
            DAO dao = new DAO();
            string usuario = this.Session["user"].ToString();
            string cod = this.Request.QueryString["order"];

            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn2.Open();
            SqlCommand command2 = new SqlCommand("SELECT * FROM VWZALTATOR902 WHERE CODORDEM=@CODORDEM AND CODCOLIGADA="+globalcoligada, conn2);
            command2.Parameters.AddWithValue("@CODORDEM", cod);
            SqlDataReader resp2 = command2.ExecuteReader();
            DataTable tbl2 = new DataTable();
            tbl2.Load(resp2);
            foreach (DataRow linha2 in tbl2.Rows)
            {
                // Each row gets its own IDATVORDEMMATERIAPRIMA key from NewKey.
                string param = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                string lote = "";
                // An empty IDLOTE becomes the SQL keyword null in the VALUES list, so the row is
                // stored without a lot.
                if (linha2["IDLOTE"].ToString() == "")
                    lote = "null";
                else
                    lote = linha2["IDLOTE"].ToString();
                // Decimal commas in QTDUNITARIA and TOTALCONSUMO are turned into points before
                // concatenation. RECCREATEDBY is the literal 'Ficha', which removeitem refuses to
                // delete. The activity is the first KATVORDEM row for the row's structure.
                SqlCommand comand = new SqlCommand("INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(" + lote+ "," + linha2["QTDUNITARIA"].ToString().Replace(",",".") + ",(SELECT TOP 1 IDATVORDEM FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA="+this.Session["codcoligada"].ToString()+" AND CODESTRUTURA='"+linha2["CODESTRUTURA"]+"'),'Base',0,0,'" + linha2["CODESTRUTURA"] + "'," + param + "," + globalcoligada + ",1,@CODORDEM," + linha2["IDPRODUTO"] + "," + linha2["TOTALCONSUMO"].ToString().Replace(",", ".") + ",getdate(),'Ficha')", conn2);
                comand.Parameters.AddWithValue("@CODORDEM", cod);
                comand.ExecuteNonQuery();
            }
            SqlCommand comand2 = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@CODORDEM AND CODCOLIGADA="+globalcoligada +" AND STATUS<3", conn2);
            comand2.Parameters.AddWithValue("@CODORDEM", cod);
            comand2.ExecuteNonQuery();
            conn2.Close();
            this.dsConsumo.DataBind();            
            this.UpdatePanel1.DataBind();
            this.UpdatePanel1.Update();
        }
        /// <summary>
        /// Builds a stock movement from the order's negative KMOVESTOQUE entries and saves it
        /// through the RM_IwsDataServer proxy. On success the returned movement id is written to
        /// KORDEM.IDMOVNFT and the page reloads. Progress timestamps are collected in log.
        /// </summary>
        protected void geranft(object sender, EventArgs e)
        {
            string codtmvtransf = "";
            string codloc ="";
            string coligada = this.Session["codcoligada"].ToString();
            string usuario = this.Session["user"].ToString();
            string filial = "1";

            string cod = this.Request.QueryString["order"];
            string log = "";

            SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);            
            SqlCommand command2 = new SqlCommand("", conn2);
            // @CODORDEM is bound once here and stays on command2 through every query below,
            // including the final update.
            command2.Parameters.AddWithValue("@CODORDEM", cod);
            conn2.Open();
            log = log + "\nConexao DB aberta: " + DateTime.Now.ToString() + "\n";
            try
            {
                // Both lookups must return a row; a null from ExecuteScalar makes ToString throw,
                // and the catch turns that into the parameter warning.
                command2.CommandText = "SELECT TOP 1 CODTMVENTRADASUBP FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + coligada;
                codtmvtransf = command2.ExecuteScalar().ToString();
                command2.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + coligada + " AND TIPOLOCAL='A' ";
                codloc = command2.ExecuteScalar().ToString();
                log = log + "\nObtendo Parâmetros de Tipomov e Codlocal: " + DateTime.Now.ToString() + "\n";
            }
            catch (Exception)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Verifique os parâmetros de tipo de movimento e local de estoque').css('width','500px')", true);
                conn2.Close();
                return;
            }
            // One row per product with its outgoing quantity summed as a positive number; for
            // example, -2 and -3 for one product give QTDE 5.
            command2.CommandText = "SELECT IDPRODUTO, SUM(ABS(QTDE)) QTDE FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM = @CODORDEM AND CODCOLIGADA =" + coligada + " AND QTDE < 0 GROUP BY IDPRODUTO";
            SqlDataReader resp2 = command2.ExecuteReader();
            DataTable tbl2 = new DataTable();
            tbl2.Load(resp2);
            log = log + "\nCarregados Itens da KmovEstoque: " + DateTime.Now.ToString() + "\n";
            string schemaxml_movitens = "";
            string schemaxml_movitenslote = "";
            int sequencial = 1;
            // sequencial numbers items from 1, and each item's lot rows reuse its number as
            // NSEQITMMOV, which is how lots are attached to their item.
            foreach (DataRow linha2 in tbl2.Rows)
            {
                // CAMPOLIVRE on every item carries the total number of product rows; IDMOV -1
                // stands for the movement being created.
                schemaxml_movitens = schemaxml_movitens + @"<TITMMOV>
                               <CODCOLIGADA>" + coligada + @"</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>
                               <NSEQITMMOV>" + sequencial.ToString() + @"</NSEQITMMOV>
                               <CODFILIAL>" + filial + @"</CODFILIAL>
                               <NUMEROSEQUENCIAL>" + sequencial.ToString() + @"</NUMEROSEQUENCIAL>
                               <IDPRD>" + linha2["IDPRODUTO"] + @"</IDPRD>
                               <QUANTIDADE>" + linha2["QTDE"].ToString().Replace(",",".") + @"</QUANTIDADE>
                               <CAMPOLIVRE>" + tbl2.Rows.Count.ToString() + @"</CAMPOLIVRE>
                              </TITMMOV>";
                // The lot rows for this product join KMOVESTOQUE.LOTE to TLOTEPRD.NUMLOTE; with
                // two products, where the first has two lots, the XML holds items 1 and 2 and two
                // TITMLOTEPRD entries with NSEQITMMOV 1.
                command2.CommandText = " SELECT IDPRODUTO,ABS(QTDE) QTDE, 1 QTCHAPAS,  B.IDLOTE IDLOTE" +
                    "    FROM KMOVESTOQUE a(NOLOCK), TLOTEPRD B(NOLOCK)" +
                    "     WHERE A.CODORDEM = @CODORDEM AND" +
                    "    A.CODCOLIGADA = B.CODCOLIGADA AND A.LOTE = B.NUMLOTE AND A.IDPRODUTO = B.IDPRD AND" +
                    "     A.CODCOLIGADA = " + coligada + " AND      QTDE < 0  AND A.IDPRODUTO = " + linha2["IDPRODUTO"];
                // Reading the lots fully into tbl3 within the loop needs the outer reader to be
                // done, which tbl2.Load above already ensured.
                SqlDataReader resp3 = command2.ExecuteReader();
                DataTable tbl3 = new DataTable();
                tbl3.Load(resp3);
                foreach (DataRow linha3 in tbl3.Rows)
                {
                    schemaxml_movitenslote = schemaxml_movitenslote + @"<TITMLOTEPRD >
                                <CODCOLIGADA> " + coligada + @" </CODCOLIGADA>
                                <IDMOV> -1 </IDMOV>
                                <NSEQITMMOV>" + sequencial.ToString() + @" </NSEQITMMOV>
                                <IDLOTE> " + linha3["IDLOTE"] + @" </IDLOTE>
                                <QUANTIDADE2> " + linha3["QTDE"].ToString().Replace(",", ".") + @" </QUANTIDADE2>
                               </TITMLOTEPRD > ";
                }
                sequencial++;
            }

            log = log + "\nGerado schema xml TITMMOV E TITMLOTEPRD: " + DateTime.Now.ToString() + "\n";
            // The movement header uses today's date for emission, exit and movement dates in
            // yyyy-MM-dd form. Only the order code in CAMPOLIVRE1 is XML-escaped; the other values
            // are inserted as they are.
            string schemaxml_wstotvs = @"
                         <MovMovimento>
                          <Context>
                          <CodColigada>" + coligada + @"</CodColigada>
                          <CodUsuario>" + usuario + @"</CodUsuario>
                          <CodSistema>T</CodSistema>
                          </Context>
                          <TMOV>
                            <CODCOLIGADA>" + coligada + @"</CODCOLIGADA>
                            <IDMOV>-1</IDMOV>
                            <CODFILIAL>" + filial + @"</CODFILIAL>
                            <CODLOC>" + codloc + @"</CODLOC>
                            <CODTMV>" + codtmvtransf + @"</CODTMV>
                            <TIPO>P</TIPO>
                            <STATUS>A</STATUS>
                            <DATAEMISSAO>"+ DateTime.Today.ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                            <DATASAIDA>" + DateTime.Today.ToString("yyyy-MM-dd") + @"</DATASAIDA>
                            <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                            <DATAMOVIMENTO>" + DateTime.Today.ToString("yyyy-MM-dd") + @"</DATAMOVIMENTO>
                            <FLAGPROCESSADO>0</FLAGPROCESSADO>
                            <STSEMAIL>0</STSEMAIL>
                            <INTEGRADOAUTOMACAO>101</INTEGRADOAUTOMACAO>
                            <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                            <CAMPOLIVRE1>" + System.Security.SecurityElement.Escape(cod) + @"</CAMPOLIVRE1>
                          </TMOV>" + schemaxml_movitens + schemaxml_movitenslote + @"<TMOVCOMPL>
                            <CODCOLIGADA>" + coligada + @"</CODCOLIGADA>
                            <IDMOV>-1</IDMOV>
                          </TMOVCOMPL>
  
               </MovMovimento>";
            string pathLog = "";
            try
            {
                // The proxy URL and credentials come from app settings, and PreAuthenticate sends
                // the credentials with the first request.
                RM_IwsDataServer dados = new RM_IwsDataServer();
                dados.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                dados.PreAuthenticate = true;
                dados.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"],
                                ConfigurationManager.AppSettings["senhawstotvs"]);
                string schemaxml = "";
                try
                {
                    log = log + "\nSolicitando getschema: " + DateTime.Now.ToString() + "\n";
                    // The schema is fetched first because the saved document has to start with it.
                    schemaxml = dados.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + coligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                    log = log + "\nGetschema retornado: " + DateTime.Now.ToString() + "\n";
                }
                catch (Exception exc)
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(exc.Message.TrimEnd()) + "').css('width','600px')", true);
                    // Returning inside the try still runs the finally block, so the connection is
                    // closed on this path.
                    return;
                }
                // The closing tag is removed from the schema and the opening tag from the built
                // document, so together they form one MovMovimento element: schema content
                // followed by the Context, TMOV, item, lot and TMOVCOMPL parts.
                schemaxml_wstotvs = schemaxml.Replace("</MovMovimento>", "") + schemaxml_wstotvs.Replace("<MovMovimento>", "");
                string retornows_restotvs = "";
                try
                {
                    log = log + "\nSolicitando saverecord: " + DateTime.Now.ToString() + "\n";
                    retornows_restotvs = dados.SaveRecord("MovMovimentoTBCData", schemaxml_wstotvs, "CODCOLIGADA=" + coligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario); ;
                    log = log + "\nRetorno saverecord. Processo Finalizado: " + DateTime.Now.ToString() + "\n";
                    pathLog = AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\" + nomearquivolog("LogNFT_" + Path.GetFileName(cod.Replace("/", "@")) + "_" + usuario + "_.txt");
                    File.WriteAllText(pathLog, log);
                }
                catch (Exception exc)
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(exc.Message.TrimEnd()) + "').css('width','600px')", true);
                    return;
                }

                // A result longer than 11 characters is handled as an error text and shown up to
                // its first "==="; if it has no "===", Substring throws and the outer catch shows
                // the whole message instead.
                if (retornows_restotvs.Length > 11)
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(retornows_restotvs.Substring(0, retornows_restotvs.IndexOf("===")).TrimEnd()) + "').css('width','600px')", true);
                    return;
                }
                else
                {
                    // A short result is expected as "company;id": with company 1, "1;12345" leaves
                    // "12345" for IDMOVNFT.
                    string finalid = retornows_restotvs.Replace(this.Session["codcoligada"].ToString() + ";", "");
                    command2.CommandText = "UPDATE KORDEM SET IDMOVNFT=@IDMOVNFT WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=" + this.Session["codcoligada"].ToString();
                    command2.Parameters.AddWithValue("@IDMOVNFT", finalid);
                    command2.ExecuteNonQuery();
                    conn2.Close();
                    Response.Redirect(Request.Url.ToString());
                }
            }
            catch (Exception ex)
            {
                conn2.Close();
                // Web service errors are shown only up to their first "===", dropping the part
                // after it.
                string alerta = ex.Message.IndexOf("===") >= 0 ? ex.Message.Substring(0, ex.Message.IndexOf("===")) : ex.Message;
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + ToastText(alerta.TrimEnd()) + "')", true);                
            }
            finally { conn2.Close(); }
        }
        /// <summary>
        /// HTML-encodes the message and then escapes it for a JavaScript string, so it can be
        /// placed inside the single-quoted toastr call and is shown as text.
        /// </summary>
        private static string ToastText(string message)
        {
            return System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(message));
        }
        /// <summary>
        /// Replaces every character that is not allowed in a file name with '_', so order codes and
        /// user names can be used in log file names.
        /// </summary>
        private static string nomearquivolog(string nome)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                nome = nome.Replace(c, '_');
            return nome;
        }
        /// <summary>
        /// Lists movements that are either referenced by this order's KMOVESTOQUE rows or stored as
        /// its IDMOVNFT, newest IDMOV first. UNION ALL keeps duplicates, so a movement that matches
        /// both lists appears twice.
        /// </summary>
        protected void buscamov(object sender, EventArgs e)
        {
            string cod = this.Request.QueryString["order"];
            this.dsMov.SelectCommand = @"SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV,USUARIOCRIACAO,
                                        (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME 
                                               FROM TMOV(NOLOCK) WHERE CODCOLIGADA = " + Session["codcoligada"].ToString() + " AND IDMOV IN(SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @FILTROORDEM)  UNION ALL  SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO,          (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV = TMOV.CODTMV AND CODCOLIGADA = TMOV.CODCOLIGADA) NOME     FROM TMOV(NOLOCK) WHERE CODCOLIGADA = " + Session["codcoligada"].ToString() + " AND IDMOV IN(SELECT IDMOVNFT FROM KORDEM(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @FILTROORDEM)  ORDER BY IDMOV DESC";
            // The order code is passed as FILTROORDEM and used in both halves of the union.
            defineparametro(this.dsMov, "FILTROORDEM", cod);
            this.dsMov.DataBind();
            this.tablemov.DataBind();
            this.UpdatePanelMov.DataBind();
            this.UpdatePanelMov.Update();
        }
        protected void UpdatePanel1_DataBinding(object sender, EventArgs e)
        {

        }
        protected void updatepanel10_DataBinding(object sender, EventArgs e)
        {

        }
        protected void DropDownList6_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }
}
