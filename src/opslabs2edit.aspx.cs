/*
 * Backs a page for creating and editing one production order, picked by the "order" query value,
 * where "-1" means a new order. Page_Load reads the company from session into globalcoligada, and
 * every handler then scopes its SQL by that value and the order code. Button handlers add and
 * remove rows in the order's child tables: consumed materials, finished-product lots, labour,
 * stops and activities. Most of them also raise the order's STATUS to 3 while it is below 3, then
 * rebind the matching data source and refresh its UpdatePanel. Other handlers close the order,
 * save its header and totals, and post a stock movement to an external data server. Feedback
 * reaches the browser as toastr startup scripts.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using Zaltator.classes;
using  Zaltator.wstotvs;
using System.Net;
using System.Data.SqlTypes;

namespace Zaltator
{
    public partial class opslabs2edit : System.Web.UI.Page
    {
        /// <summary>
        /// Fields bound to controls in the page markup; the handlers below read their text and
        /// selections and refresh their panels.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEditPedido;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnconcluir;
        protected global::System.Web.UI.WebControls.HiddenField status;
        protected global::System.Web.UI.UpdatePanel updatepanel10;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.TextBox qtdconsumo;
        protected global::System.Web.UI.UpdatePanel updatepanelbutton1;
        protected global::System.Web.UI.WebControls.Button btnconfmodalconsumo;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel5;
        protected global::System.Web.UI.WebControls.GridView GridView3;
        protected global::System.Web.UI.UpdatePanel UpdatePanel8;
        protected global::System.Web.UI.WebControls.GridView GridView4;
        protected global::System.Web.UI.UpdatePanel UpdatePanel7;
        protected global::System.Web.UI.WebControls.Button btrefreshmov;
        protected global::System.Web.UI.UpdatePanel UpdatePanelMov;
        protected global::System.Web.UI.WebControls.GridView tablemov;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMov;
        protected global::System.Web.UI.UpdatePanel UpdatePanel9;
        protected global::System.Web.UI.WebControls.GridView GridView5;
        protected global::System.Web.UI.WebControls.SqlDataSource dsConsumo;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCusto;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMaoObra;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAptBloco;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCombo;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAptMaoObra;
        protected global::System.Web.UI.WebControls.SqlDataSource dsParada;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAptParada;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
        protected global::System.Web.UI.WebControls.TextBox modaldthrinicio;
        protected global::System.Web.UI.WebControls.TextBox modaldthrfinal;
        protected global::System.Web.UI.UpdatePanel updatepanel2;
        protected global::System.Web.UI.WebControls.Button Button3;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList3;
        protected global::System.Web.UI.WebControls.TextBox dthrparadainicio;
        protected global::System.Web.UI.WebControls.TextBox dthrparadafim;
        protected global::System.Web.UI.WebControls.TextBox observacaoparada;
        protected global::System.Web.UI.UpdatePanel updatepanel3;
        protected global::System.Web.UI.WebControls.Button Button4;
        protected global::System.Web.UI.UpdatePanel dropdownpanel;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList4;
        protected global::System.Web.UI.UpdatePanel UpdatePanel6;
        protected global::System.Web.UI.WebControls.Button btndfd;
        protected global::System.Web.UI.WebControls.TextBox lotepa;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.WebControls.TextBox qtdund;
        protected global::System.Web.UI.WebControls.Button Button8;
        protected global::System.Web.UI.WebControls.TextBox comprimento;
        protected global::System.Web.UI.WebControls.Button Button9;
        protected global::System.Web.UI.WebControls.TextBox altura;
        protected global::System.Web.UI.WebControls.Button Button10;
        protected global::System.Web.UI.UpdatePanel updatepanel4;
        protected global::System.Web.UI.WebControls.Button Button1;
        /// <summary>
        /// Company code copied from session on every Page_Load, which runs before any click
        /// handler, so the handlers can use it in their SQL filters.
        /// </summary>
        private string globalcoligada = "";
        private string globalfilial = "";
        

        /// <summary>
        /// Sets up the table header, and on the first request hands the script its variables: for a
        /// new order, a proposed order code and the user; otherwise only the user.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            // the page's data sources and buttons need the company, so without one only the close script is sent
            if (Session["codcoligada"] == null) { Response.Write("<script>window.close();</script>"); Response.End(); }
            globalcoligada = Session["codcoligada"].ToString();

            // HeaderRow is null until the grid has been bound once, so binding first lets the next
            // line set TableSection without a null reference; TableHeader makes the header row
            // render inside a thead.
            if (GridView2.HeaderRow == null) GridView2.DataBind();
            GridView2.HeaderRow.TableSection = TableRowSection.TableHeader;
            // Both startup scripts use the key "setvar", but the two conditions exclude each
            // other, so at most one of them is registered per request.
            if (Request.QueryString["order"] == "-1" && !IsPostBack)
            {
                DAO dao = new DAO();
                // The code is the key from dao.NewKey padded to six digits, a slash, and the last
                // two digits of the current year; key 42 gives "000042/" followed by those two
                // digits.
                string novaordem = dao.NewKey("KORDEM-1", "1", "K").ToString().PadLeft(6, '0') + "/" + DateTime.Today.Year.ToString().Substring(2, 2);
                Title = "Nova OP - Sintéticos";
                // Both values pass through JavaScriptStringEncode, so quotes or backslashes in the
                // code or the user name cannot end the quoted script string early.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var novaordem='" + HttpUtility.JavaScriptStringEncode(novaordem) + "'; var geraluser='" + HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["user"])) + "'", true);
               
            }

            // On an existing order only the user name is passed to the script; the order code is
            // already in the query string.
            if (Request.QueryString["order"] != "-1" && !IsPostBack)
            {

                Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var geraluser='" + HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["user"])) + "'", true);
            }



        }

        /// <summary>
        /// Fills the first select parameter with the order code; the query string must carry
        /// "order", because ToString on a missing value throws.
        /// </summary>
        protected void dsConsumo_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Same as dsConsumo_Selecting: binds the first parameter to the order code from the query
        /// string.
        /// </summary>
        protected void dsCusto_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// On a new order the parameter gets the text "none" instead of "-1", so this source never
        /// receives "-1" as its order code.
        /// </summary>
        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            if (Request.QueryString["order"].ToString() == "-1")
                e.Command.Parameters[0].Value = "none";
            else
                e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Binds the labour source's first parameter to the order code.
        /// </summary>
        protected void dsMaoObra_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Deletes one material row, whose id comes from the button's CommandArgument.
        /// </summary>
        protected void removeitem(object sender, EventArgs e)
        {
            var button = (Button)sender;
            string ordem = Request.QueryString["order"];
            string idatvordemmp = button.CommandArgument;

            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn0.Open();

            // Only rows not yet effected (EFETIVADO=0) and not created by gerafichapadrao, which
            // tags its rows with RECCREATEDBY 'Ficha', can be removed; any other id deletes
            // nothing.
            SqlCommand cmd0 = new SqlCommand("DELETE FROM KATVORDEMMP WHERE IDATVORDEMMATERIAPRIMA=@id AND EFETIVADO=0 AND RECCREATEDBY<>'Ficha' ", conn0);
            cmd0.Parameters.AddWithValue("@id", idatvordemmp);
            int x = cmd0.ExecuteNonQuery();

            // A zero row count means the id did not match a removable row, so a warning is shown
            // and the grid keeps its rows.
            if (x == 0)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "toastr.warning('Baixas já efetivadas não podem ser excluídas !');", true);
            }
            else
            {
                conn0.Close();

                // Rebinding the source and the panel, then calling Update, resends the material
                // grid in the async postback so the deleted row disappears.
                dsConsumo.DataBind();
                UpdatePanel1.DataBind();
                UpdatePanel1.Update();
            }

        }

        /// <summary>
        /// Removes a finished-product lot from ZKITEMMP by product id, order and company.
        /// </summary>
        protected void removebloco(object sender, EventArgs e)
        {
            var button = (Button)sender;
            string ordem = Request.QueryString["order"];
            string idprd = button.CommandArgument;

            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn0.Open();

            // This deletes every ZKITEMMP row of the product on this order, not a single lot, and
            // company scoping keeps other companies' orders untouched.
            SqlCommand cmd0 = new SqlCommand("DELETE FROM ZKITEMMP WHERE IDPRD=@idprd AND CODORDEM=@ordem and codcoligada=@coligada", conn0);
            cmd0.Parameters.AddWithValue("@idprd", idprd);
            cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
            cmd0.Parameters.AddWithValue("@coligada", globalcoligada);
            int x = cmd0.ExecuteNonQuery();

            // When nothing matched, the error toast is sent through ScriptManager so it reaches
            // the page during a partial postback; the grid is not rebound.
            if (x == 0)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "toastr_message", "toastr.error('Produto Acabado não pode ser removido de OP Concluída !').css(\"width\",\"650px\");", true);

            }
            else
            {
                conn0.Close();

                dsBlocos.DataBind();
                updatepanel10.DataBind();
                updatepanel10.Update();
            }

        }

        /// <summary>
        /// Removes the labour allocation whose code is in CommandArgument; the result count is not
        /// checked, so an id that matches nothing just refreshes the grid.
        /// </summary>
        protected void removemaoobra(object sender, EventArgs e)
        {
            var button = (Button)sender;
            string ordem = Request.QueryString["order"];
            string codmo = button.CommandArgument;
            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn0.Open();
            // Every KMAOOBRAALOC row with this labour code on the order is deleted, including rows
            // with different start and end times.
            SqlCommand cmd0 = new SqlCommand("DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@ordem AND CODMO=@codmo AND CODCOLIGADA=@coligada", conn0);
            cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
            cmd0.Parameters.AddWithValue("@codmo", codmo);
            cmd0.Parameters.AddWithValue("@coligada", globalcoligada);
            cmd0.ExecuteNonQuery();
            conn0.Close();

            dsMaoObra.DataBind();
            UpdatePanel5.DataBind();
            UpdatePanel5.Update();
        }

        /// <summary>
        /// Removes one stop, identified by reason code and start time together.
        /// </summary>
        protected void removeparada(object sender, EventArgs e)
        {
            var button = (Button)sender;
            string ordem = Request.QueryString["order"];
          
            string[] arr;

            // CommandArgument carries the reason code, a semicolon, then the start time; the start
            // time must parse with Convert.ToDateTime in the server culture.
            arr = button.CommandArgument.ToString().Split(';');

            string codrazao = arr[0];

            string dthrinicio = arr[1];

            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn0.Open();
            // There is no company filter here, so the match relies on the order code, reason and
            // start time alone.
            SqlCommand cmd0 = new SqlCommand("DELETE FROM KPARADAATV WHERE CODORDEM=@ordem AND CODRAZAO=@codrazao AND DTHRINICIO=@dthrinicio", conn0);
            cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
            cmd0.Parameters.AddWithValue("@codrazao", codrazao);
            // The start time is rewritten as "yyyyMMdd HH:mm:ss", the same text form the inserts
            // use, so the stored value and this filter line up.
            cmd0.Parameters.AddWithValue("@dthrinicio", Convert.ToDateTime(dthrinicio).ToString("yyyyMMdd HH:mm:ss"));
            cmd0.ExecuteNonQuery();
            conn0.Close();

            dsParada.DataBind();
            UpdatePanel8.DataBind();
            UpdatePanel8.Update();
        }

        /// <summary>
        /// Adds a consumed material to the order under the first structure found among its
        /// finished-product lots.
        /// </summary>
        protected void insereitem(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string user = Session["user"].ToString();
            string ordem = Request.QueryString["order"];



            // The key is taken before the quantity is checked, so dao.NewKey is called even when
            // the insert does not happen.
            string matprimaid = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
            string prdid = "0";
            // A decimal comma becomes a dot before the value reaches SQL, so "2,5" is sent as
            // "2.5".
            string quantidade = qtdconsumo.Text.Replace(",", ".");

            prdid = DropDownList1.SelectedValue;

            // Only an empty box is rejected here; text that is not a number reaches the INSERT
            // unchanged.
            if (quantidade == null || quantidade == "")
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "toastr_message", "toastr.warning('Informe a quantidade do produto !');", true);
            }
            else
            {
                SqlConnection conn1 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                // TOP 1 without ORDER BY takes any one structure of the order's lots; with no lots
                // the scalar is null and the empty string is used below.
                SqlCommand sqlCommand = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn1);
                sqlCommand.Parameters.AddWithValue("@ordem", ordem ?? "");
                sqlCommand.Parameters.AddWithValue("@coligada", globalcoligada);
                conn1.Open();

                string estrutura = (string)sqlCommand.ExecuteScalar(); ;

                // INSERT ... SELECT TOP 1 draws IDATIVIDADE from the order's activity for that
                // structure; if KATVORDEM has no such row, nothing is inserted, yet the status
                // update below still runs.
                SqlCommand cmd = new SqlCommand("INSERT INTO KATVORDEMMP (QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) SELECT TOP 1  0,IDATVORDEM,'Base',0,0,@estrutura,@matprimaid,@coligada,1,@ordem,@prdid,@quantidade,getdate(),@usuario FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@ordem AND CODESTRUTURA=@estrutura AND CODCOLIGADA=@coligada", conn1);
                cmd.Parameters.AddWithValue("@estrutura", estrutura ?? "");
                cmd.Parameters.AddWithValue("@matprimaid", matprimaid);
                cmd.Parameters.AddWithValue("@coligada", globalcoligada);
                cmd.Parameters.AddWithValue("@ordem", ordem ?? "");
                cmd.Parameters.AddWithValue("@prdid", prdid);
                cmd.Parameters.AddWithValue("@quantidade", quantidade);
                cmd.Parameters.AddWithValue("@usuario", user);

                cmd.ExecuteNonQuery();

                // Reuses the same command and its parameters; STATUS<3 means an order already at 3
                // or above is never moved back.
                cmd.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                cmd.ExecuteNonQuery();
                conn1.Close();

                // Rebinds the material grid and its panel so the new row shows without a full
                // reload.
                dsConsumo.DataBind();
                UpdatePanel1.DataBind();
                UpdatePanel1.Update();

            }

        }

        /// <summary>
        /// Handler bound to the page with an empty body.
        /// </summary>
        protected void inserepa(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Records a labour interval for the order; it needs at least one finished-product lot,
        /// whose structure it stamps on the row.
        /// </summary>
        protected void inseremaoobra(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string user = Session["user"].ToString();
            string ordem = Request.QueryString["order"];

            // IDATVORDEM is always 0 for labour rows; the value is concatenated into the INSERT
            // below.
            string idatvordem = "0";

            string dthrinicio = modaldthrinicio.Text;
            string dthrfinal = modaldthrfinal.Text;
            string codmo = DropDownList2.SelectedValue;

            SqlConnection conn1 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            SqlCommand sqlCommand = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn1);
            sqlCommand.Parameters.AddWithValue("@ordem", ordem ?? "");
            sqlCommand.Parameters.AddWithValue("@coligada", globalcoligada);
            conn1.Open();

            // A null result means the order has no ZKITEMMP rows yet.
            string estrutura = (string)sqlCommand.ExecuteScalar();

            // Without a structure the user is alerted and the window is closed; nothing is
            // written.
            if ( estrutura == null)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "alert('Insira os Blocos da Serrada antes de iniciar o apontamento !').css('width','400px');", true);
                Page.ClientScript.RegisterStartupScript(this.GetType(), "Fechar", "window.close()", true);
            }
            else
            {
               


            // CODFILIAL is fixed at 1 and INDICEPROCESSO at 0; the remaining values go in as
            // parameters.
            SqlCommand cmd = new SqlCommand("INSERT INTO KMAOOBRAALOC (CODMO,CODMODELO,EFETIVADO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, INDICEPROCESSO, DTHRINICIAL,DTHRFINAL, RECCREATEDON, RECCREATEDBY) VALUES(@codmo,'Base',0,@estrutura," + idatvordem + ",@coligada,1,@ordem,0,@dthrinicio,@dthrfinal,getdate(),@usuario)", conn1);
                cmd.Parameters.AddWithValue("@codmo", codmo);
                cmd.Parameters.AddWithValue("@estrutura", estrutura);
                cmd.Parameters.AddWithValue("@coligada", globalcoligada);
                cmd.Parameters.AddWithValue("@ordem", ordem ?? "");
                // Both times must parse in the server culture, then are sent as "yyyyMMdd
                // HH:mm:ss" text, so a text box that cannot be parsed throws before the insert.
                cmd.Parameters.AddWithValue("@dthrinicio", Convert.ToDateTime(dthrinicio).ToString("yyyyMMdd HH:mm:ss"));
                cmd.Parameters.AddWithValue("@dthrfinal", Convert.ToDateTime(dthrfinal).ToString("yyyyMMdd HH:mm:ss"));
                cmd.Parameters.AddWithValue("@usuario", user);

                cmd.ExecuteNonQuery();

                // After the labour row is saved, the order is raised to status 3 if it was lower,
                // as in insereitem.
                cmd.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                cmd.ExecuteNonQuery();
                conn1.Close();

                dsMaoObra.DataBind();
                UpdatePanel5.DataBind();
                UpdatePanel5.Update();
            }

        }

        /// <summary>
        /// Records a machine stop with reason, start, end and note; like inseremaoobra, it refuses
        /// to run until the order has a finished-product lot.
        /// </summary>
        protected void insereparada(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string user = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            string idatvordem = "0";
           
            
            string dthrinicio = dthrparadainicio.Text;
            string dthrfinal = dthrparadafim.Text;
            string codrazao = DropDownList3.SelectedValue;

            SqlConnection conn1 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand sqlCommand = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn1);
            sqlCommand.Parameters.AddWithValue("@ordem", ordem ?? "");
            sqlCommand.Parameters.AddWithValue("@coligada", globalcoligada);
            conn1.Open();

            // First structure of the order's lots; null when no lot exists, which triggers the
            // warning below.
            string estrutura = (string)sqlCommand.ExecuteScalar();

            if (estrutura == null)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "toastr_message", "toastr.warning('Insira os Blocos da Serrada antes de iniciar o apontamento !');", true);
            }
            else
            {
                // IDATVORDEM is written as the literal 1 for every stop, and the end time goes to
                // DTHRFIM; PostOP later sums DTHRINICIO to DTHRFIM per order as stopped hours.
                SqlCommand cmd = new SqlCommand("INSERT INTO KPARADAATV (OBSERVACAO, CODRAZAO,CODMODELO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, DTHRINICIO,DTHRFIM, RECCREATEDON, RECCREATEDBY) VALUES(@observacao,@codrazao,'Base',@estrutura," + 1 + ",@coligada,1,@ordem,@dthrinicio,@dthrfinal,getdate(),@usuario)", conn1);
                cmd.Parameters.AddWithValue("@observacao", observacaoparada.Text);
                cmd.Parameters.AddWithValue("@codrazao", codrazao);
                cmd.Parameters.AddWithValue("@estrutura", estrutura);
                cmd.Parameters.AddWithValue("@coligada", globalcoligada);
                cmd.Parameters.AddWithValue("@ordem", ordem ?? "");
                cmd.Parameters.AddWithValue("@dthrinicio", Convert.ToDateTime(dthrinicio).ToString("yyyyMMdd HH:mm:ss"));
                cmd.Parameters.AddWithValue("@dthrfinal", Convert.ToDateTime(dthrfinal).ToString("yyyyMMdd HH:mm:ss"));
                cmd.Parameters.AddWithValue("@usuario", user);

                cmd.ExecuteNonQuery();

                cmd.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                cmd.ExecuteNonQuery();
                conn1.Close();

                // Refreshes UpdatePanel8, the panel removeparada also updates.
                dsMaoObra.DataBind();
                UpdatePanel8.DataBind();
                UpdatePanel8.Update();

            }

        }

        /// <summary>
        /// Binds the stop list's first parameter to the order code from the query string.
        /// </summary>
        protected void dsParada_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Fills the product drop-down (DropDownList4 in dropdownpanel) with products whose
        /// structure has STATUSESTR 1.
        /// </summary>
        protected void listabloco(object sender, EventArgs e)
        {

            string ordem = Request.QueryString["order"];

            // Each item's value is the product id, and its text is NOMEFANTASIA, " - ", then the
            // structure code; the list is sorted by name and limited to the session company.
            dsAptBloco.SelectCommand = "SELECT B.IDPRD IDLOTE, NOMEFANTASIA+' - '+Z.CODESTRUTURA BLOCO " +
                 "FROM KESTRUTURA Z(NOLOCK), TPRD B(NOLOCK)" +
                 "WHERE STATUSESTR=1 AND Z.IDPRODUTO=B.IDPRD AND B.CODCOLIGADA=Z.CODCOLIGADA AND " +
                 " Z.CODCOLIGADA=" + globalcoligada + " ORDER BY NOMEFANTASIA";


            dsAptBloco.DataBind();
            dropdownpanel.DataBind();
            dropdownpanel.Update();

        }
        /// <summary>
        /// Adds a finished-product lot to the order, then creates the order's activities for that
        /// product's structure.
        /// </summary>
        protected void inserebloco(object sender, EventArgs e)
        {

            // The checks run in order (sheet count, lot, dimensions) and each one stops at its
            // first failure with its own warning.
            if (qtdund.Text == "")
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "msg", "toastr.warning('Informe a Quantidade de Chapas !')", true);
                return;
            }

            if (lotepa.Text == "")
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "msg", "toastr.warning('Informe o Lote !')", true);
                return;
            }

            if (comprimento.Text == "" || altura.Text == "")
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "msg", "toastr.warning('Informe as Medidas !')", true);
                return;
            }


            // A new order has no code in the query string yet, so the code typed in the form field
            // "codordem" is used.
            string ordem = "";
            if (Request.QueryString["order"] == "-1")
                ordem = Request.Form["codordem"].ToString();
            else
                ordem = Request.QueryString["order"];

            string idprodblock = DropDownList4.SelectedValue;

            string user = Session["user"].ToString();

            // An empty selection means no product was picked from DropDownList4, so nothing is
            // written.
            if (DropDownList4.SelectedValue == "")
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "toastr_message", "toastr.warning('Selecione o Produto Acabado !');", true);
            }
            else
            {
              
                    SqlConnection conn1 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    conn1.Open();

                    // One command object serves every step below; parameters added here, including
                    // @lote which this query does not use, stay on the command for the count and
                    // both inserts.
                    SqlCommand sc3 = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM KESTRUTURA(NOLOCK) WHERE IDPRODUTO= @idprd AND CODCOLIGADA=@coligada", conn1);
                    sc3.Parameters.AddWithValue("@idprd", idprodblock);
                    sc3.Parameters.AddWithValue("@coligada", Session["codcoligada"].ToString());
                    sc3.Parameters.AddWithValue("@lote", lotepa.Text);

                    string estrutura = (string)sc3.ExecuteScalar();

                    // The count covers the product and lot across all the company's orders, not
                    // just this one, and comes back as text.
                    sc3.CommandText = "SELECT CAST(COUNT(NUMEROFIO) AS VARCHAR) QTD FROM ZKITEMMP(NOLOCK) WHERE IDPRD= @idprd AND NUMEROFIO=@lote AND  CODCOLIGADA=@coligada";
                    string contalote = (string)sc3.ExecuteScalar();
                   
                    // Any result other than "0" means the lot number is already used for this
                    // product, so the insert is refused.
                    if (contalote != "0")
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "toastr_message", "toastr.warning(' Número de Lote já Existente !');", true);
                    return;
                }

                // QTDCHAPA1 and QTDUND both take @qtdund, the sheet count; IDLOTE and IDITEMORDEM
                // are written as 0.
                sc3.CommandText = "INSERT INTO ZKITEMMP (NUMEROFIO, CODESTRUTURA, CODCOLIGADA,CODFILIAL, CODORDEM, IDLOTE, IDPRD, IDITEMORDEM, QTDCHAPA1, COMPRIMENTO, ALTURA, QTDE, QTDUND)  VALUES (@lote,@estrutura,@coligada,1,@ordem,0,@idprd,0 ,@qtdund,@comprimento,@altura,@qtde,@qtdund )";
                sc3.Parameters.AddWithValue("@estrutura", estrutura ?? "");
                sc3.Parameters.AddWithValue("@ordem", ordem ?? "");
                sc3.Parameters.AddWithValue("@qtdund", qtdund.Text);
                sc3.Parameters.AddWithValue("@comprimento", comprimento.Text.Replace(",", "."));
                sc3.Parameters.AddWithValue("@altura", altura.Text.Replace(",", "."));
                // QTDE is length times height, parsed in the server culture and printed with any
                // comma changed to a dot; length 3 and height 2 give "6".
                sc3.Parameters.AddWithValue("@qtde", (Convert.ToDecimal(comprimento.Text) * Convert.ToDecimal(altura.Text)).ToString().Replace(",", "."));
                sc3.Parameters.AddWithValue("@usuario", user);

                // If the lot insert fails, the database message, with single quotes removed and
                // then encoded, is shown and the activity step is skipped.
                try { sc3.ExecuteNonQuery(); } catch (Exception er) {

                    string mensagem = ToScriptText(er.Message.Replace("'", ""));
                    conn1.Close();
                    ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('" + mensagem + "')", true);
                    return;
                }

                // One KATVORDEM row is added for each activity of the structure's components that
                // the order lacks; the check compares activity code joined to structure code.
                // IDATVORDEM continues from the order's current maximum: a max of 4 and two new
                // activities give 5 and 6. CODETAPA comes from the first KETAPA row.
                sc3.CommandText = "INSERT INTO KATVORDEM (CODETAPA, CODATIVIDADE, CUSTOPERDAMP, ATVCANCELADA, IDATVORDEM, DTHRINICIOPREV, CODMODELO, CODESTRUTURA,CODESTRUTURAFEITA, CODCOLIGADA,CODFILIAL, CODORDEM, RECCREATEDON, RECMODIFIEDON, RECCREATEDBY, RECMODIFIEDBY)  SELECT (SELECT TOP 1 CODETAPA FROM KETAPA(NOLOCK)), CODATIVIDADE, 0,0,cast((select COALESCE(max(idatvordem),0) from katvordem(nolock) where codordem=@ordem and codcoligada=@coligada) as integer)+cast(ROW_NUMBER() OVER( ORDER BY codatividade) as integer),GETDATE(),'Base',CODESTRUTURA, CODESTRUTURA,@coligada,1,@ordem, GETDATE(), GETDATE(),@usuario,@usuario FROM KCOMPONENTE(NOLOCK) WHERE CODCOLIGADA=@coligada AND CODESTRUTURA=@estrutura AND CODATIVIDADE+CODESTRUTURA NOT IN (SELECT CODATIVIDADE+CODESTRUTURA FROM KATVORDEM(NOLOCK) WHERE CODCOLIGADA=@coligada AND CODORDEM=@ordem) GROUP BY CODATIVIDADE, CODESTRUTURA";

                
                    
                


                try
                {
                    
                    // Activities already on the order are filtered out by the NOT IN, so adding a
                    // second lot of the same structure inserts nothing new here.
                    sc3.ExecuteNonQuery();
                    conn1.Close();
                    dsBlocos.DataBind();
                    updatepanel10.DataBind();
                    updatepanel10.Update();

                    // Clears the entry fields and empties DropDownList4 in the browser, ready for
                    // the next lot.
                    ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "$('#chapa15cm').val('');$('#chapa2cm').val('');$('#chapa3cm').val('');$('#buscabloco').val('');$('#DropDownList4').val('');$('#DropDownList4').empty();", true);
                }
                catch (Exception er)
                {
                    string mensagem = ToScriptText(er.Message.Replace("'", ""));
                    ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('" + mensagem + "')", true);
                    conn1.Close();

                }

            }

        }

        /// <summary>
        /// Closes the order according to the status held in the hidden field "status".
        /// </summary>
        protected void concluirserrada(object sender, EventArgs e)
        {
            
            string ordem = Request.QueryString["order"];
            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn0.Open();

            // From status 3 the order moves to 5 and DTHRFINALEFET is stamped with the server
            // time; the redirect reloads the page with the new state.
            if (status.Value == "3")
            {
                SqlCommand cmd0 = new SqlCommand("UPDATE KORDEM SET STATUS=5,DTHRFINALEFET=GETDATE() WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn0);
                cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
                cmd0.Parameters.AddWithValue("@coligada", globalcoligada);
                cmd0.ExecuteNonQuery();
                conn0.Close();
                Response.Redirect(Request.Url.ToString());
            }
            else if (Convert.ToInt32(status.Value) < 3)
            {
                // Below status 3, the item rows must be created first; if insereitmordem fails, it
                // has already shown the error, so the order stays as it is.
                if (!insereitmordem()) { conn0.Close(); return; }

                // This path sets status 5 without touching DTHRFINALEFET.
                SqlCommand cmd0 = new SqlCommand("UPDATE KORDEM SET STATUS=5 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn0);
                cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
                cmd0.Parameters.AddWithValue("@coligada", globalcoligada);
                cmd0.ExecuteNonQuery();
                conn0.Close();
                Response.Redirect(Request.Url.ToString());
            }

        }

        /// <summary>
        /// Creates one KITEMORDEM row per distinct structure among the order's lots and returns
        /// whether all of them were saved.
        /// </summary>
        protected bool insereitmordem()
        {

            DAO dao = new DAO();
            string user = Session["user"].ToString();
            string ordem = Request.QueryString["order"];

            int idsequencia = 1;

            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn0.Open();
            // GROUP BY yields each structure once, so an order with lots of two structures gets
            // exactly two items.
            SqlCommand sc3 = new SqlCommand("SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada GROUP BY CODESTRUTURA", conn0);
            sc3.Parameters.AddWithValue("@ordem", ordem ?? "");
            sc3.Parameters.AddWithValue("@coligada", globalcoligada);

            // The rows are read fully into a DataTable before the transaction starts, so the
            // inserts run on the same connection with no reader left open.
            SqlDataReader reader = sc3.ExecuteReader();

            DataTable estruturas = new DataTable();

            estruturas.Load(reader);

            // the items go in together: one that fails takes back the ones before it
            SqlTransaction tr = conn0.BeginTransaction();
            foreach (DataRow row in estruturas.Rows)
            {
                // Each command is enlisted in the transaction, which SqlClient requires once a
                // transaction is open on the connection.
                SqlCommand cmd0 = new SqlCommand("INSERT INTO KITEMORDEM (CODCOLIGADA, CODFILIAL, CODORDEM, IDITEMORDEM,CODESTRUTURA, CODMODELO, QTDEPERDAEFET, TIPOAPONTAMENTO) VALUES (@coligada,1,@ordem,@idsequencia,@estrutura,'Base',0,4)", conn0, tr);
                cmd0.Parameters.AddWithValue("@coligada", Session["codcoligada"].ToString());
                cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
                // Item numbers run from 1 in the order the structures were read: two structures
                // give 1 and 2.
                cmd0.Parameters.AddWithValue("@idsequencia", idsequencia);
                cmd0.Parameters.AddWithValue("@estrutura", row["CODESTRUTURA"]);

                try
                {
                    cmd0.ExecuteNonQuery();
                }

                catch (Exception e)
                {
                    // One failed insert rolls back every item written earlier in this call, closes
                    // the connection and reports the message, so callers see false and nothing
                    // partial.
                    tr.Rollback();
                    conn0.Close();
                    ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('" + ToScriptText(e.Message.TrimEnd()) + "')", true);
                    return false;
                }


                idsequencia = idsequencia + 1;



            }

            // Commits only after every structure has been inserted.
            tr.Commit();
            conn0.Close();
            return true;
        }



        /// <summary>
        /// Copies the standard consumption list for the order from view VWZALTATOR902 into
        /// KATVORDEMMP, one row per view row, each tagged 'Ficha'.
        /// </summary>
        protected void gerafichapadrao()
        {
            DAO dao = new DAO();
            string user = Session["user"].ToString();
            string ordem = Request.QueryString["order"];


            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn0.Open();
            // The rows are loaded into a table first, so the inserts can reuse the same
            // connection.
            SqlCommand sc3 = new SqlCommand("SELECT * FROM VWZALTATOR902 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn0);
            sc3.Parameters.AddWithValue("@ordem", ordem ?? "");
            sc3.Parameters.AddWithValue("@coligada", globalcoligada);

            SqlDataReader reader = sc3.ExecuteReader();

            DataTable consumos = new DataTable();

            consumos.Load(reader);

            foreach (DataRow row in consumos.Rows)
            {
                string matprimaid = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                string idlote="";
                // An empty IDLOTE is written as the SQL literal null; otherwise the id is inserted
                // as it stands.
                if(row["IDLOTE"].ToString()=="")
                    idlote = "null";
                else
                    idlote = row["IDLOTE"].ToString();

                // Quantities have commas turned into dots before going into the SQL text, so 1,25
                // becomes 1.25; IDATIVIDADE is the first KATVORDEM row for that structure, or null
                // if there is none. There is no transaction here, so rows written before a failure
                // stay.
                SqlCommand cmd0 = new SqlCommand("INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES("+idlote+","+ row["QTDUNITARIA"].ToString().Replace(",", ".") + ",(SELECT TOP 1 IDATVORDEM FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND CODESTRUTURA=@estrutura),'Base',0,0,@estrutura," + matprimaid + ",@coligada,1,@ordem," + row["IDPRODUTO"] + "," + row["TOTALCONSUMO"].ToString().Replace(",", ".") + ",getdate(),'Ficha')", conn0);
                cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
                cmd0.Parameters.AddWithValue("@coligada", globalcoligada);
                cmd0.Parameters.AddWithValue("@estrutura", row["CODESTRUTURA"]);
                cmd0.ExecuteNonQuery();

            }

            // Raises the order to status 3 once the consumption rows are in, as the single-row
            // inserts do.
            SqlCommand cmd1 = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3", conn0);
            cmd1.Parameters.AddWithValue("@ordem", ordem ?? "");
            cmd1.Parameters.AddWithValue("@coligada", globalcoligada);
            cmd1.ExecuteNonQuery();
            conn0.Close();

            dsConsumo.DataBind();
            UpdatePanel1.DataBind();
            UpdatePanel1.Update();
        }



        /// <summary>
        /// Builds a stock-entry movement from the order's consumption and posts it to the data
        /// server, then stores the returned movement id on the order.
        /// </summary>
        protected void geranft(object sender, EventArgs e)
        {
              
            string codtmv = "";
            string codloc = "";
            string liga = Session["codcoligada"].ToString();
            string user = Session["user"].ToString();
            string fil = "1";
            string ordem = Request.QueryString["order"];
            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmd0 = new SqlCommand("", conn0);
            cmd0.Parameters.AddWithValue("@coligada", liga);
            cmd0.Parameters.AddWithValue("@ordem", ordem ?? "");
            conn0.Open();
            try
            {
                // Both lookups must return a row: a null result makes ToString throw, and the
                // catch below turns that into the parameters warning.
                cmd0.CommandText = "SELECT TOP 1 CODTMVENTRADASUBP FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=@coligada";
                codtmv = cmd0.ExecuteScalar().ToString();

                cmd0.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=@coligada AND TIPOLOCAL='A' ";
                codloc = cmd0.ExecuteScalar().ToString();


            }
            catch (Exception)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('Verifique os parâmetros de tipo de movimento e local de estoque').css('width','500px')", true);
                conn0.Close();
                return;
            }

            // Negative stock movements on the order count as consumption; they are summed per
            // product as absolute values, so -2 and -3 become 5.
            cmd0.CommandText = "SELECT IDPRODUTO,SUM(ABS(QTDE)) QTDE FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM = @ordem AND CODCOLIGADA =@coligada AND QTDE < 0 GROUP BY IDPRODUTO";


            SqlDataReader reader = cmd0.ExecuteReader();
            DataTable produtos = new DataTable();
            produtos.Load(reader);

            string movimento = "";
            string lotemovimento = "";

            int sequencia = 1;

            // sequencia numbers the items from 1 and is shared with the lot lines, so each
            // TITMLOTEPRD carries the NSEQITMMOV of its TITMMOV.
            foreach (DataRow row in produtos.Rows)
            {
                // Quantities have commas replaced by dots, so the XML carries dot decimals
                // whatever the server culture.
                movimento = movimento + 
                              "  <TITMMOV>\r\n" +
                              "                              <CODCOLIGADA>" + liga + "</CODCOLIGADA>\r\n" +
                              "                              <IDMOV>-1</IDMOV>\r\n" +
                              "                              <NSEQITMMOV>" + sequencia + "</NSEQITMMOV>\r\n" +
                              "                              <CODFILIAL>" + fil + "</CODFILIAL>\r\n" +
                              "                              <NUMEROSEQUENCIAL>" + sequencia + "</NUMEROSEQUENCIAL>\r\n" +
                              "                              <IDPRD>" + row["IDPRODUTO"] + "</IDPRD>\r\n" +
                              "                              <QUANTIDADE>"+ row["QTDE"].ToString().Replace(",", ".") + "</QUANTIDADE>\r\n" +
                              "                              </TITMMOV>";


                // For this product, each consumption movement is listed with its quantity and the
                // IDLOTE found in TLOTEPRD by product, lot number and company.
                cmd0.CommandText = "SELECT IDPRODUTO,ABS(QTDE) QTDE, 1 QTCHAPAS, (SELECT TOP 1 IDLOTE FROM TLOTEPRD(NOLOCK) WHERE IDPRD=KMOVESTOQUE.IDPRODUTO AND " +
               " NUMLOTE=KMOVESTOQUE.LOTE AND CODCOLIGADA=KMOVESTOQUE.CODCOLIGADA) IDLOTE FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM = @ordem AND CODCOLIGADA =@coligada AND QTDE < 0  AND IDPRODUTO=" + row["IDPRODUTO"];

                SqlDataReader reader2 = cmd0.ExecuteReader();
                DataTable lotes = new DataTable();
                lotes.Load(reader2);

                // Lot lines go into a separate string that is placed after all TITMMOV items in
                // the record.
                foreach (DataRow row2 in lotes.Rows)
                {
                    lotemovimento = lotemovimento +
                            "<TITMLOTEPRD >\r\n" +
                            "                                <CODCOLIGADA> " + liga + " </CODCOLIGADA>\r\n" +
                            "                                <IDMOV> -1 </IDMOV>\r\n" +
                            "                                <NSEQITMMOV>" + sequencia + " </NSEQITMMOV>\r\n" +
                            "                                <IDLOTE> " + row2["IDLOTE"] + " </IDLOTE>\r\n" +
                            "                                <QUANTIDADE2> " + row2["QTDE"].ToString().Replace(",", ".") + " </QUANTIDADE2>\r\n" +
                            "                               </TITMLOTEPRD > ";
                }


                
                // The number moves on only after the product's lots are written, so they share its
                // sequence number.
                sequencia++;
               
            }

            // The header gives company, branch, the local and movement type read above, and
            // today's date for emission, exit and movement; the item lines and lot lines follow,
            // then TMOVCOMPL.
            string templatenftotus = "\r\n" +
                         "                         <MovMovimento>\r\n" +
                         "                          <Context>\r\n" +
                         "                          <CodColigada>" + liga + "</CodColigada>\r\n" +
                         "                          <CodUsuario>" + user + "</CodUsuario>\r\n" +
                         "                          <CodSistema>T</CodSistema>\r\n" +
                         "                          </Context>\r\n" +
                         "                          <TMOV>\r\n" +
                         "                            <CODCOLIGADA>" + liga + "</CODCOLIGADA>\r\n" +
                         "                            <IDMOV>-1</IDMOV>\r\n" +
                         "                            <CODFILIAL>" + fil + "</CODFILIAL>\r\n" +
                         "                            <CODLOC>" + codloc + "</CODLOC>\r\n" +
                         "                            <CODTMV>" + codtmv + "</CODTMV>\r\n" +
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
                         "                          </TMOV>"+
                        movimento + 
                        lotemovimento +
                        "<TMOVCOMPL>\r\n" +
                        "                            <CODCOLIGADA>" + liga + "</CODCOLIGADA>\r\n" +
                        "                            <IDMOV>-1</IDMOV>\r\n" +
                        "                          </TMOVCOMPL>\r\n  \r\n" +
              
                         "               </MovMovimento>";
           

            

            try
            {
                // The service URL is the "urlwstotvs" app setting plus
                // "/wsDataServer/IwsDataServer"; the user name and password also come from app
                // settings.
                RM_IwsDataServer dataserver = new RM_IwsDataServer();
                dataserver.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                dataserver.PreAuthenticate = true;
                dataserver.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);

                string s2 = ""; 

                // GetSchema fetches the movement schema for this company, system "T" and user; its
                // text becomes the start of the record sent to SaveRecord.
                try { s2 = dataserver.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + liga + ";CODSISTEMA=T;CODUSUARIO=" + user); }
                catch (Exception ex)
                {
                    
                    ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('" + ToScriptText(ex.Message.TrimEnd()) + "').css('width','600px')", true);
                    return;
                }

               
                // The closing tag is removed from the schema and the opening tag from the
                // template, so the schema and the record body join under the template's single
                // closing tag.
                templatenftotus = s2.Replace("</MovMovimento>", "") + templatenftotus.Replace("<MovMovimento>", ""); 
              
                string strNovoMovimentoResult = "";
                try { strNovoMovimentoResult = dataserver.SaveRecord("MovMovimentoTBCData", templatenftotus, "CODCOLIGADA=" + liga + ";CODSISTEMA=T;CODUSUARIO=" + user); }
                catch (Exception ex)
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('" + ToScriptText(ex.Message.TrimEnd()) + "').css('width','600px')", true);
                    return;
                }

                // A reply longer than 11 characters is taken as an error; text after "===" is
                // dropped before the message is shown.
                if (strNovoMovimentoResult.Length > 11)
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('" + ToScriptText((strNovoMovimentoResult.IndexOf("===") >= 0 ? strNovoMovimentoResult.Substring(0, strNovoMovimentoResult.IndexOf("===")) : strNovoMovimentoResult).TrimEnd()) + "').css('width','600px')", true);
                }
                else
                {
                    // A short reply is the company, a semicolon and the new id; removing the
                    // prefix turns "1;12345" into "12345".
                    string idmovnft = strNovoMovimentoResult.Replace(Session["codcoligada"].ToString() + ";", "");

                    // IDMOVNFT is what buscamov later uses to list this movement with the order's
                    // stock movements.
                    cmd0.CommandText = "UPDATE KORDEM SET IDMOVNFT=@idmovnft WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada";
                    cmd0.Parameters.AddWithValue("@idmovnft", idmovnft);

                    cmd0.ExecuteNonQuery();
                    conn0.Close();
                    Response.Redirect(Request.Url.ToString());
                }


            }catch(Exception ex)
            {
                conn0.Close();
                // Exception text is cut at "===" in the same way as an error reply.
                string exceptiontotvs = ex.Message.IndexOf("===") >= 0 ? ex.Message.Substring(0,ex.Message.IndexOf("===")) : ex.Message;
                ScriptManager.RegisterStartupScript(Page, GetType(), "alerta", "toastr.warning('"+ ToScriptText(exceptiontotvs.TrimEnd()) + "')", true);

            }
        }

        /// <summary>
        /// Lists the data-server movements tied to the order: those named in its KMOVESTOQUE rows,
        /// plus the one stored in KORDEM.IDMOVNFT.
        /// </summary>
        protected void buscamov(object sender, EventArgs e)
        {
            string ordem = Request.QueryString["order"];

            // UNION ALL keeps duplicates, so a movement referenced both ways appears twice; newest
            // IDMOV first.
            dsMov.SelectCommand = "SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV,USUARIOCRIACAO, " +
                "(SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME " +
                      "       FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @coligada AND IDMOV IN" +
                      "(SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @ordem) " +
                "UNION ALL " +
                      "SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO, " +
                      "         (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV = TMOV.CODTMV AND CODCOLIGADA = TMOV.CODCOLIGADA) NOME " +
                      "    FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @coligada AND IDMOV IN" +
                      "(SELECT IDMOVNFT FROM KORDEM(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @ordem) " +
                "ORDER BY IDMOV DESC";
            // Clearing first stops repeated clicks from adding the same parameters again.
            dsMov.SelectParameters.Clear();
            dsMov.SelectParameters.Add("coligada", Session["codcoligada"].ToString());
            dsMov.SelectParameters.Add("ordem", ordem ?? "");
            dsMov.DataBind();
            tablemov.DataBind();
            UpdatePanelMov.DataBind();
            UpdatePanelMov.Update();
        }

        protected void UpdatePanel1_DataBinding(object sender, EventArgs e)
        {

        }

        protected void updatepanel10_DataBinding(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Saves the order header from posted form fields, inserting when "tipo" is not "update",
        /// then recomputes the hour totals and reloads the page in edit mode.
        /// </summary>
        protected void PostOP(object sender, EventArgs e)
        {

            string sqlcommand;

            // All these fields are read with ToString, so each one must be present in the posted
            // form.
            string ordem = Request.Form["codordem"].ToString();

            string liga = Session["codcoligada"].ToString();

            string tipo = Request.Form["tipo"].ToString();

            string user = Session["user"].ToString();

            string dthrfinal_originaledit = Request.Form["dthrfinaloriginal"].ToString();

            string sinicioefet = Request.Form["dthrinicialefet"].ToString();

            string sfinaleftet = Request.Form["dthrfinalefet"].ToString();

            string dscordem = Request.Form["dscordem"].ToString();

            string terceirizado = Request.Form["terceirizado"].ToString();



            

            string textosql = "";

            DateTime dthrfinaloriginal;

            

            // An empty planned end date falls back to today.
            if (dthrfinal_originaledit == "")
                dthrfinal_originaledit = DateTime.Today.ToString();

            



            // Fewer than 3 characters counts as no date and is stored as DBNull; anything longer
            // must parse and is sent as "yyyyMMdd HH:mm:ss".
            if (sfinaleftet.Length < 3)
                sfinaleftet = null;
            else
                sfinaleftet = Convert.ToDateTime(sfinaleftet).ToString("yyyyMMdd HH:mm:ss");

            if (sinicioefet.Length < 3)
                sinicioefet = null;
            else
                sinicioefet = Convert.ToDateTime(sinicioefet).ToString("yyyyMMdd HH:mm:ss");

            // Updates keep the full planned end date and time; new orders below keep only its date
            // part.
            if (tipo == "update")
            {
                dthrfinaloriginal = Convert.ToDateTime(dthrfinal_originaledit);
                textosql = "UPDATE KORDEM SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@usuario,TERCEIRIZADO=@terceirizado,DSCORDEM=@dscordem, dthrinicialefet=@dthrinicialefet, dthrfinalefet=@dthrfinalefet, DTHRFINALORIGINAL=@dthrfinaloriginal WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada";
            }
            else
            {
                dthrfinaloriginal = Convert.ToDateTime(dthrfinal_originaledit).Date;
                // New orders start with status 0, purpose 'SINTETICO', origin 'ZaltaTor', branch
                // 1, and the creating user as responsible.
                textosql = "INSERT INTO KORDEM (ORIGEM, CODCOLIGADA,CODFILIAL,STATUS,FINALIDADE,  RESPONSAVEL,DTHRFINALORIGINAL, DTHRINICIALORIGINAL, RECCREATEDON, RECCREATEDBY, RECMODIFIEDBY, RECMODIFIEDON, CODORDEM,dscordem, dthrinicialefet, dthrfinalefet, terceirizado) VALUES ('ZaltaTor',@coligada,1,0,'SINTETICO',@usuario,@dthrfinaloriginal,GETDATE(),GETDATE(),@usuario,@usuario,GETDATE(),@ordem,@dscordem,@dthrinicialefet,@dthrfinalefet,@terceirizado)";
            }

            SqlConnection conn0 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

           

            SqlCommand cmd0 = new SqlCommand(textosql, conn0);
            cmd0.Parameters.AddWithValue("@usuario", user);
            cmd0.Parameters.AddWithValue("@terceirizado", terceirizado);
            cmd0.Parameters.AddWithValue("@dscordem", dscordem);
            cmd0.Parameters.AddWithValue("@dthrinicialefet", (object)sinicioefet ?? DBNull.Value);
            cmd0.Parameters.AddWithValue("@dthrfinalefet", (object)sfinaleftet ?? DBNull.Value);
            cmd0.Parameters.AddWithValue("@dthrfinaloriginal", dthrfinaloriginal);
            cmd0.Parameters.AddWithValue("@ordem", ordem);
            cmd0.Parameters.AddWithValue("@coligada", liga);
            conn0.Open();
            
            try
            {
                
                
                   

                cmd0.ExecuteNonQuery();

                // Gross hours are DATEDIFF in hours between effective start and end, counting hour
                // boundaries crossed, so 08:50 to 09:10 counts as 1. Stopped hours sum the same
                // measure over the order's stops. Rows missing either effective date are skipped.
                textosql = "UPDATE KORDEM SET TOTALBRUTO=DATEDIFF(HH,DTHRINICIALEFET,DTHRFINALEFET), " +
                     " TOTALPARADO=(select SUM(DATEDIFF(HH,DTHRINICIO,DTHRFIM)) FROM KPARADAATV(NOLOCK) WHERE CODORDEM=KORDEM.CODORDEM AND CODCOLIGADA=KORDEM.CODCOLIGADA) WHERE CODORDEM=@ordem AND DTHRINICIALEFET IS NOT NULL AND DTHRFINALEFET IS NOT NULL AND CODCOLIGADA=@coligada";

                cmd0.CommandText = textosql;

                

                cmd0.ExecuteNonQuery();

                // Net hours are gross minus stopped, with no stops counted as 0; 9 gross and 2
                // stopped give 7.
                textosql = "UPDATE KORDEM SET TOTALEFETIVO=TOTALBRUTO-COALESCE(TOTALPARADO,0) WHERE TOTALBRUTO IS NOT NULL AND CODORDEM=@ordem AND CODCOLIGADA=@coligada";

                cmd0.CommandText = textosql;
                
                    

                cmd0.ExecuteNonQuery();

                conn0.Close();

                // Redirects with the saved code, so a new order reopens in edit mode instead of as
                // "-1".
                Response.Redirect("opslabs2edit.aspx?order=" + ordem);

            }
            catch (Exception er)
            {
                conn0.Close();

                ScriptManager.RegisterStartupScript(Page, GetType(), "msg1", "toastr.error('" + ToScriptText(er.Message.Replace("'", "").TrimEnd()) + "')", true);
            }

        }

        private static string ToScriptText(string text)
        {
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(text));
        }
    }

}
