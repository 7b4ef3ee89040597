/*
 * Edits one production order, chosen by the "order" query value and scoped to the company code
 * kept in session. Page_Load checks the session and the user's page permission and stops the
 * response early if either fails. It then keeps the company code in a field that every later
 * handler reads. Grid data sources get the order code in their Selecting handlers. Button handlers
 * insert, update or delete order rows over their own SqlConnection, then rebind the matching data
 * source and refresh its UpdatePanel, so only that region is redrawn. Most inserts first look up a
 * structure code from the lots already attached in ZKITEMMP, so lots must go in through
 * inserebloco first.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Zaltator;
using Zaltator.classes;

namespace Zaltator
{
    public partial class indtilesedit : System.Web.UI.Page
    {
        /// <summary>
        /// Company code for the current request, copied from session in Page_Load. A new page
        /// object is built for every request, so the field holds nothing between postbacks. Event
        /// handlers run after Page_Load, so they always see it filled.
        /// </summary>
        private string globalcoligada = "";
        private string globalfilial = "";

        /// <summary>
        /// Runs on every request, postbacks included. Each guard ends the response, so code after a
        /// failed check never runs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            //Código de segurança do sistema
            if (Session["autenticated"] == null)
            {
                // Response.End aborts the request at once, so Session["user"] is never read on an
                // expired session.
                Response.Clear();
                Response.Write("Sessão expirada. Faça novamente o login");
                Response.End();
            }
            Security sec = new Security();
            // The user name is compared in upper case, so the permission check does not depend on
            // how the login was typed.
            if (!sec.CheckUserPage(Session["user"].ToString().ToUpper()))
            {
                Response.Clear();
                Response.Write("[" + Session["user"].ToString().ToUpper() + "] Usuário sem permissão para acessar este recurso !");
                Response.End();
            }
          
            if (Session["codcoligada"] == null)//se o dono da sessão não for o Stone
            {
                // the page's data sources need the company, so only the close script is sent
                Response.Write("<script>window.close();</script>");
                Response.End();
            }
            
            
            // Past the guard above, the session value is known to be present, so ToString cannot
            // fail here.
            globalcoligada = Session["codcoligada"].ToString();

            // HeaderRow stays null until the grid has been bound, so binding first makes the next
            // line safe. Putting the header in the TableHeader section makes it render inside a
            // thead element.
            if (GridView2.HeaderRow == null) GridView2.DataBind();
            GridView2.HeaderRow.TableSection = TableRowSection.TableHeader;
            // A new order is shown with order=-1. The number is generated only on the first GET,
            // so a postback does not draw another key.
            if (Request.QueryString["order"] == "-1" && !IsPostBack)
            {


                DAO dao = new DAO();

                // The key is padded to six digits and given the two-digit year. For example, key
                // 42 in a year ending yy gives "000042/yy". A key longer than six digits is kept
                // whole, because PadLeft never truncates.
                string numeroordem = dao.NewKey("KORDEM-1", "1", "K").ToString().PadLeft(6, '0') + "/" + DateTime.Today.Year.ToString().Substring(2, 2);
                Title = "Nova OP Recortados";

                // Emits the new order number and the user name as global JavaScript variables in a
                // startup script block. The same type and key are used in the branch below, but
                // only one branch can run per request.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var novaordem='" + numeroordem + "'; var geraluser='" + Session["user"] + "'", true);


            }
            // An existing order gets only the user variable, since its number is already in the
            // query string.
            if (Request.QueryString["order"] != "-1" && !IsPostBack)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "var geraluser='" + Session["user"] + "'", true);

            }

        }
        /// <summary>
        /// The data source's first declared parameter receives the order code. The query must carry
        /// "order", because ToString is called on its value.
        /// </summary>
        protected void dsCusto_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void dsConsumo_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Loads the stock movements of this order that have positive QTDE into the shared dsEntSai
        /// grid. listaentradas loads the negative ones into the same grid. ABS makes both lists
        /// show positive quantities.
        /// </summary>
        protected void listabaixas(object sender, EventArgs e)
        {
            string codordem = Request.QueryString["order"];
            dsEntSai.SelectCommand = @"SELECT TPRD.IDPRD, TPRD.CODUNDCONTROLE, CODIGOPRD, NOMEFANTASIA, 
            CODUNDCONTROLE, ABS(QTDE) QUANTIDADE, LOTE IDLOTE  
             FROM KMOVESTOQUE A(NOLOCK)
  JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA
   WHERE A.CODORDEM=@codordem AND QTDE>0 AND TPRD.CODCOLIGADA=@codcoligada ORDER BY NOMEFANTASIA";
            // The select command and its parameters are replaced on each click. Clearing first
            // stops a second click from adding a duplicate "codordem" parameter.
            dsEntSai.SelectParameters.Clear();
            // A missing order value becomes an empty string, which matches no order, instead of
            // passing a null parameter.
            dsEntSai.SelectParameters.Add("codordem", codordem ?? "");
            dsEntSai.SelectParameters.Add("codcoligada", Convert.ToString(Session["codcoligada"]));
            dsEntSai.DataBind();
            UpdatePanel16.DataBind();
            UpdatePanel16.Update();
        }
        /// <summary>
        /// Same as listabaixas, but keeps only rows with QTDE&lt;0, so the two buttons toggle one
        /// grid between the two directions.
        /// </summary>
        protected void listaentradas(object sender, EventArgs e)
        {
            string codordem = Request.QueryString["order"];
            dsEntSai.SelectCommand = @"SELECT TPRD.IDPRD, TPRD.CODUNDCONTROLE, CODIGOPRD, NOMEFANTASIA, 
            CODUNDCONTROLE, ABS(QTDE) QUANTIDADE , lote idlote
             FROM KMOVESTOQUE A(NOLOCK)
  JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA
   WHERE A.CODORDEM=@codordem AND QTDE<0 AND TPRD.CODCOLIGADA=@codcoligada ORDER BY NOMEFANTASIA";
            dsEntSai.SelectParameters.Clear();
            dsEntSai.SelectParameters.Add("codordem", codordem ?? "");
            dsEntSai.SelectParameters.Add("codcoligada", Convert.ToString(Session["codcoligada"]));
            dsEntSai.DataBind();
            UpdatePanel16.DataBind();
            UpdatePanel16.Update();
        }
        /// <summary>
        /// For a new order (-1) the literal "none" is passed instead of -1 as the order code for
        /// the lots grid.
        /// </summary>
        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            if (Request.QueryString["order"].ToString() == "-1")
                e.Command.Parameters[0].Value = "none";
            else
                e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void dsMaoObra_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// The button's CommandArgument carries the consumption row id. The EFETIVADO=0 condition
        /// leaves effected rows untouched, so zero affected rows is reported as "already effected".
        /// </summary>
        protected void removeitem(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            string ordem = Request.QueryString["order"];
            String id = b.CommandArgument;

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand comm = new SqlCommand("DELETE FROM KATVORDEMMP WHERE IDATVORDEMMATERIAPRIMA=@id AND CODORDEM=@ordem AND CODCOLIGADA=@coligada AND EFETIVADO=0", conn);
            comm.Parameters.AddWithValue("@id", id);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            int numrows = comm.ExecuteNonQuery();
            // Zero rows covers both an effected row and an id that does not exist for this order
            // and company. Both get the same warning.
            if (numrows == 0)
            {
                conn.Close();
                ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "toastr.warning('Baixas já efetivadas não podem ser excluídas !');", true);
            }
            else
            {
                conn.Close();
                dsConsumo.DataBind();
                UpdatePanel1.DataBind();
                UpdatePanel1.Update();
            }
        }
        /// <summary>
        /// Detaches a lot from the order. It deletes the lot's ZKITEMMP row, then its KATVORDEMMP
        /// consumption rows, reusing the same parameters. The second delete runs only when the
        /// first removed something. Each delete commits on its own, with no shared transaction.
        /// </summary>
        protected void removebloco(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            string ordem = Request.QueryString["order"];
            String id = b.CommandArgument;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();

            SqlCommand comm = new SqlCommand("DELETE FROM ZKITEMMP WHERE IDLOTE=@id AND CODORDEM=@ordem and codcoligada=@coligada ", conn);
            comm.Parameters.AddWithValue("@id", id);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            int numrows = comm.ExecuteNonQuery();
            if (numrows == 0)
            {
                conn.Close();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Erro ao remover Matéria-Prima da OP').css(\"width\",\"650px\");", true);
            }
            else
            {

                // Only the command text changes; @id, @ordem and @coligada stay bound from the
                // first delete.
                comm.CommandText = "DELETE FROM KATVORDEMMP WHERE  IDLOTE=@id AND CODORDEM=@ordem and codcoligada=@coligada";
                numrows = comm.ExecuteNonQuery();
                if (numrows == 0)
                {
                    conn.Close();
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Erro ao remover Matéria-Prima da OP').css(\"width\",\"650px\");", true);
                }
                else
                {
                    conn.Close();
                    dsBlocos.DataBind();
                    updatepanel10.DataBind();
                    updatepanel10.Update();
                }
            }
        }
        /// <summary>
        /// Removes one labour allocation, keyed by the labour code in CommandArgument. The
        /// affected-row count is not checked, so the grid is refreshed whether or not a row went
        /// away.
        /// </summary>
        protected void removemaoobra(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            string ordem = Request.QueryString["order"];
            String id = b.CommandArgument;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand comm = new SqlCommand("DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@ordem AND CODMO=@id AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@id", id);
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            comm.ExecuteNonQuery();
            conn.Close();
            dsMaoObra.DataBind();
            UpdatePanel5.DataBind();
            UpdatePanel5.Update();
        }
        /// <summary>
        /// CommandArgument must hold "reason;start", split on ';'. For example, "R1;x" gives a
        /// reason of "R1" and a start of "x". Without a ';', reading id[1] throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected void removeparada(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            string ordem = Request.QueryString["order"];
            String[] id = b.CommandArgument.ToString().Split(';');
            string codrazao = id[0];
            string data = id[1];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            // The start time is passed as text, and SQL Server converts it to DTHRINICIO's type
            // for the match. It must therefore be in a form the server parses to the stored value.
            SqlCommand comm = new SqlCommand("DELETE FROM KPARADAATV WHERE CODORDEM=@ordem AND CODRAZAO=@razao AND DTHRINICIO=@data AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@razao", codrazao);
            comm.Parameters.AddWithValue("@data", data);
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            comm.ExecuteNonQuery();
            conn.Close();
            dsParada.DataBind();
            UpdatePanel8.DataBind();
            UpdatePanel8.Update();
        }
        /// <summary>
        /// Adds a manual consumption row. A key is drawn from DAO.NewKey before the quantity is
        /// checked, so an empty quantity still uses up a key.
        /// </summary>
        protected void insereitem(object sender, EventArgs e)
        {

            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            string newkey = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
            string produto = "0";
            // A decimal comma becomes a dot before the value goes to SQL as text. For example,
            // "2,5" is sent as "2.5".
            string qtd = qtdconsumo.Text.Replace(",", ".");
            produto = DropDownList1.SelectedValue;

            if (qtd == null || qtd == "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Informe a quantidade do produto !');", true);
            }
            else
            {
                SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                // Finds a structure that uses one of the products of the order's attached lots as
                // a component, limited to FINALIDADE 3 and STATUSESTR 1. TOP 1 has no ORDER BY, so
                // if several structures match, any one of them may be returned.
                SqlCommand comm = new SqlCommand("SELECT TOP 1 A.CODESTRUTURA FROM KCOMPONENTE A(NOLOCK), KESTRUTURA B(NOLOCK) WHERE B.FINALIDADE=3 AND  A.CODESTRUTURA=B.CODESTRUTURA AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.IDPRODUTO IN(SELECT IDPRD FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=A.CODCOLIGADA AND B.STATUSESTR=1) AND A.CODCOLIGADA=@coligada", conn);
                comm.Parameters.AddWithValue("@ordem", ordem ?? "");
                comm.Parameters.AddWithValue("@coligada", globalcoligada);
                conn.Open();
                string estrutura = (string)comm.ExecuteScalar();

                // ExecuteScalar returns null when no row matches, which means no lot of the order
                // belongs to such a structure.
                if (estrutura == null)
                {
                    conn.Close();
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "alert('Chapas não atreladas a nenhuma Ficha-Técnica');", true);
                }
                else
                {
                    // The activity id (1), branch (1), model ('Base') and EFETIVADO=0 are fixed,
                    // so every manual row starts as not yet effected.
                    SqlCommand inscom = new SqlCommand("INSERT INTO KATVORDEMMP (QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(0,1,'Base',0,0,@estrutura,@newkey,@coligada,1,@ordem,@produto,@qtd,getdate(),@usuario)", conn);
                    inscom.Parameters.AddWithValue("@estrutura", estrutura);
                    inscom.Parameters.AddWithValue("@newkey", newkey);
                    inscom.Parameters.AddWithValue("@coligada", globalcoligada);
                    inscom.Parameters.AddWithValue("@ordem", ordem ?? "");
                    inscom.Parameters.AddWithValue("@produto", produto);
                    inscom.Parameters.AddWithValue("@qtd", qtd);
                    inscom.Parameters.AddWithValue("@usuario", usuario);

                    inscom.ExecuteNonQuery();
                    // Reuses the bound @ordem and @coligada. The STATUS<3 condition only raises
                    // the status and never lowers it: status 1 becomes 3, while 5 stays 5.
                    inscom.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                    inscom.ExecuteNonQuery();
                    conn.Close();
                    dsConsumo.DataBind();
                    UpdatePanel1.DataBind();
                    UpdatePanel1.Update();
                }
            };
        }
        /// <summary>
        /// Records a labour period for the order. The structure code is taken from any lot already
        /// attached in ZKITEMMP, and the activity is fixed at 0.
        /// </summary>
        protected void inseremaoobra(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            string atividade = "0";
            string dthrini = modaldthrinicio.Text;
            string dthrfim = modaldthrfinal.Text;
            string codmo = DropDownList2.SelectedValue;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand comm = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            conn.Open();
            string estrutura = (string)comm.ExecuteScalar();
            // With no lots attached there is no structure to record against. The user is told to
            // add lots, and the window is closed.
            if (estrutura == null)
            {
                conn.Close();

                ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "alert('Insira as Chapas antes de iniciar o apontamento !').css('width','400px');", true);
                // This script uses a different key from the alert above, so both scripts are
                // emitted and run in order.
                ClientScript.RegisterStartupScript(this.GetType(), "Fechar", "window.close()", true);
            }
            else
            {

                SqlCommand inscom = new SqlCommand("INSERT INTO KMAOOBRAALOC (CODMO,CODMODELO,EFETIVADO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, INDICEPROCESSO, DTHRINICIAL,DTHRFINAL, RECCREATEDON, RECCREATEDBY) VALUES(@motivo,'Base',0,@estrutura,@atividade,@coligada,1,@ordem,0,@dthrini,@dthrfim,getdate(),@usuario)", conn);
                inscom.Parameters.AddWithValue("@motivo", codmo);
                inscom.Parameters.AddWithValue("@estrutura", estrutura);
                inscom.Parameters.AddWithValue("@atividade", atividade);
                inscom.Parameters.AddWithValue("@coligada", globalcoligada);
                inscom.Parameters.AddWithValue("@ordem", ordem ?? "");
                // Convert.ToDateTime reads the text with the server's current culture and throws
                // on empty or unparsable input. The result is rewritten as yyyyMMdd HH:mm:ss, an
                // unseparated form SQL Server reads the same way under any language setting.
                inscom.Parameters.AddWithValue("@dthrini", Convert.ToDateTime(dthrini).ToString("yyyyMMdd HH:mm:ss"));
                inscom.Parameters.AddWithValue("@dthrfim", Convert.ToDateTime(dthrfim).ToString("yyyyMMdd HH:mm:ss"));
                inscom.Parameters.AddWithValue("@usuario", usuario);
                inscom.ExecuteNonQuery();
                // Raises the order to status 3 only if it is still below 3, as in insereitem.
                inscom.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                inscom.ExecuteNonQuery();
                conn.Close();
                dsMaoObra.DataBind();
                UpdatePanel5.DataBind();
                UpdatePanel5.Update();
            }
        }
        /// <summary>
        /// Records a stop period with its reason and free-text note. Like inseremaoobra, it needs a
        /// lot already attached to supply the structure code, and it converts both times in the
        /// same way.
        /// </summary>
        protected void insereparada(object sender, EventArgs e)
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            string atividade = "0";
            string dthrini = dthrparadainicio.Text;
            string dthrfim = dthrparadafim.Text;
            string motivo = DropDownList3.SelectedValue;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand comm = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            conn.Open();
            string estrutura = (string)comm.ExecuteScalar();
            if (estrutura == null)
            {
                conn.Close();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Insira as Chapas antes de iniciar o apontamento !');", true);
            }
            else
            {
                // IDATVORDEM is fixed at 1 and the branch at 1 for every stop row.
                SqlCommand inscom = new SqlCommand("INSERT INTO KPARADAATV (OBSERVACAO, CODRAZAO,CODMODELO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, DTHRINICIO,DTHRFIM, RECCREATEDON, RECCREATEDBY) VALUES(@observacao,@motivo,'Base',@estrutura,1,@coligada,1,@ordem,@dthrini,@dthrfim,getdate(),@usuario)", conn);
                inscom.Parameters.AddWithValue("@observacao", observacaoparada.Text);
                inscom.Parameters.AddWithValue("@motivo", motivo);
                inscom.Parameters.AddWithValue("@estrutura", estrutura);
                inscom.Parameters.AddWithValue("@coligada", globalcoligada);
                inscom.Parameters.AddWithValue("@ordem", ordem ?? "");
                inscom.Parameters.AddWithValue("@dthrini", Convert.ToDateTime(dthrini).ToString("yyyyMMdd HH:mm:ss"));
                inscom.Parameters.AddWithValue("@dthrfim", Convert.ToDateTime(dthrfim).ToString("yyyyMMdd HH:mm:ss"));
                inscom.Parameters.AddWithValue("@usuario", usuario);
                inscom.ExecuteNonQuery();
                inscom.CommandText = " UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3";
                inscom.ExecuteNonQuery();
                conn.Close();
                dsMaoObra.DataBind();
                UpdatePanel8.DataBind();
                UpdatePanel8.Update();
            }
        }
        /// <summary>
        /// Gives the stops grid its order code from the query string, in the same way as the other
        /// Selecting handlers.
        /// </summary>
        protected void dsParada_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        /// <summary>
        /// Fills the lot picker. It lists lots at the session's branch and industry location with
        /// SALDOFISICO2 above 0.1 and a description not starting with BLOCO. Lots already attached
        /// to this order are left out. Because of that, inserebloco calls this again after
        /// attaching lots, and the chosen lots drop out of the list.
        /// </summary>
        protected void listabloco(object sender, EventArgs e)
        {

            String codordem = Request.QueryString["order"];

            // The search text is used as a LIKE pattern as typed. "12%" matches lot numbers
            // starting with 12, while "12" matches only 12 exactly. LEFT(...,5) cuts the quantity
            // text, so 12.3456 is shown as "12.34 M2".
            dsAptBloco.SelectCommand = @"SELECT Z.IDLOTE,  RGLOTE +' - '+DESCRICAOLOTE+' - '+LEFT(cast(coalesce(z.QUANTIDADELIQUIDA,0) AS VARCHAR),5)+' M2'+ ' - IdLote: '+CAST(Z.IDLOTE AS VARCHAR) BLOCO 
                 FROM ZLOTEPRDCOMPL Z(NOLOCK)
                 JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@codfilial AND T.CODLOC=@codloc AND SALDOFISICO2>0.1 WHERE  Z.CODCOLIGADA=@codcoligada AND DESCRICAOLOTE NOT LIKE 'BLOCO%' AND RGLOTE like @busca AND Z.IDLOTE NOT IN(SELECT IDLOTE FROM ZKITEMMP(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND CODORDEM=@codordem) ORDER BY RGLOTE ";
            dsAptBloco.SelectParameters.Clear();
            // Branch and location come from session; an absent value becomes an empty string
            // through Convert.ToString.
            dsAptBloco.SelectParameters.Add("codfilial", Convert.ToString(Session["codfilial"]));
            dsAptBloco.SelectParameters.Add("codloc", Convert.ToString(Session["codlocindustria"]));
            dsAptBloco.SelectParameters.Add("codcoligada", globalcoligada);
            dsAptBloco.SelectParameters.Add("busca", buscabloco.Text);
            dsAptBloco.SelectParameters.Add("codordem", codordem ?? "");

            dsAptBloco.DataBind();
            dropdownpanel.DataBind();
            dropdownpanel.Update();
        }
        /// <summary>
        /// Attaches every selected lot to the order. Selected values are joined as "id;" into one
        /// string. For example, lots 10 and 12 give "10;12;". Splitting that yields "10", "12" and
        /// an empty entry, which the loop skips.
        /// </summary>
        protected void inserebloco(object sender, EventArgs e)
        {
            DAO dao = new DAO();

            int totalselecionado = 0;


            string mps = "";
            foreach (ListItem listItem in listachapas.Items)
            {
                if (listItem.Selected)
                {

                    mps = mps + listItem.Value + ";";
                    totalselecionado++;
                }
            }
            // Nothing selected means nothing is written; only the warning is sent.
            if (totalselecionado == 0)//se nao selecionaram nada, da alerta e nao insere nada
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Selecione as Chapas/Lotes !');", true);
            }
            else
            {

                String[] vmps = mps.Split(';');
                string codordem = "";
                // A new order has no code in the query string, so the code is read from the posted
                // form field "codordem".
                if (Request.QueryString["order"] == "-1")
                    codordem = Request.Form["codordem"].ToString();
                else
                    codordem = Request.QueryString["order"];
                string idmatplano = "";
                string usuario = Session["user"].ToString();
                SqlConnection conn2 = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                conn2.Open();

                // Each lot runs its own commands with no transaction. A failure returns at once,
                // and lots processed earlier in the loop stay attached.
                foreach (String idlote in vmps)
                {
                    if (idlote == "") { continue; }
                    // Looks for an active structure (FINALIDADE 3, STATUSESTR 1) that has the
                    // lot's product as a component. A lot whose product is in no such structure
                    // stops the whole loop.
                    SqlCommand comm = new SqlCommand("SELECT TOP 1 A.CODESTRUTURA FROM KCOMPONENTE A(NOLOCK), KESTRUTURA B(NOLOCK) WHERE B.FINALIDADE=3 AND  A.CODESTRUTURA=B.CODESTRUTURA AND A.CODCOLIGADA=B.CODCOLIGADA AND  A.IDPRODUTO IN(SELECT top 1 IDPRD FROM TLOTEPRD(NOLOCK) WHERE CODCOLIGADA=B.CODCOLIGADA AND IDLOTE=@idlote) AND B.STATUSESTR=1 AND A.CODCOLIGADA=@coligada", conn2);
                    comm.Parameters.AddWithValue("@idlote", idlote);
                    comm.Parameters.AddWithValue("@coligada", Session["codcoligada"].ToString());
                    string estrutura = (string)comm.ExecuteScalar();
                    if (estrutura == null || estrutura == "")
                    {
                        conn2.Close();

                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Dentre as Chapas/Lotes selecionados, existem alguns que não estão  presentes como Matéria-Prima em nenhuma Ficha-Técnica Ativa !').css(\"width\",\"850px\")", true);
                        return;
                    }
                    comm.CommandText = "SELECT TOP 1 IDPRD FROM TLOTEPRD(NOLOCK) WHERE IDLOTE=@idlote AND CODCOLIGADA=@coligada";
                    // This lot's product row must exist, because the structure query above matched
                    // only through the same TLOTEPRD lookup. ExecuteScalar therefore returns a
                    // value here.
                    string idprd = comm.ExecuteScalar().ToString();
                    // Parameters build up on the same command, so @idlote and @coligada from the
                    // lookups stay bound for the inserts.
                    comm.Parameters.AddWithValue("@estrutura", estrutura);
                    comm.Parameters.AddWithValue("@codordem", codordem ?? "");
                    comm.Parameters.AddWithValue("@idprd", idprd);
                    comm.Parameters.AddWithValue("@usuario", usuario);
                    try
                    {
                        comm.CommandText = "INSERT INTO ZKITEMMP (CODESTRUTURA, CODCOLIGADA,CODFILIAL, CODORDEM, IDLOTE,IDPRD, IDITEMORDEM, CHAPA15, CHAPA2, CHAPA3) VALUES (@estrutura,@coligada,1,@codordem,@idlote,@idprd,0,null,null,null)";
                        comm.ExecuteNonQuery();
                        // Copies the structure's activities onto the order, skipping those whose
                        // activity and structure pair is already there. New ids continue from the
                        // order's current highest IDATVORDEM. For example, with a highest id of 4
                        // and two new activities, ROW_NUMBER gives 5 and 6.
                        comm.CommandText = "INSERT INTO KATVORDEM (CODETAPA, CODATIVIDADE, CUSTOPERDAMP, ATVCANCELADA, IDATVORDEM, DTHRINICIOPREV, CODMODELO, CODESTRUTURA,CODESTRUTURAFEITA, CODCOLIGADA,CODFILIAL, CODORDEM, RECCREATEDON, RECMODIFIEDON, RECCREATEDBY, RECMODIFIEDBY)  SELECT (SELECT TOP 1 CODETAPA FROM KETAPA(NOLOCK)), CODATIVIDADE, 0,0,cast((select COALESCE(max(idatvordem),0) from katvordem(nolock) where codordem=@codordem and codcoligada=@coligada) as integer)+cast(ROW_NUMBER() OVER( ORDER BY codatividade) as integer),GETDATE(),'Base',CODESTRUTURA, CODESTRUTURA,@coligada,1,@codordem, GETDATE(), GETDATE(),@usuario,@usuario FROM KATVESTRUTURA(NOLOCK) WHERE CODCOLIGADA=@coligada AND CODESTRUTURA=@estrutura AND CODATIVIDADE+CODESTRUTURA NOT IN (SELECT CODATIVIDADE+CODESTRUTURA FROM KATVORDEM(NOLOCK) WHERE CODCOLIGADA=@coligada AND CODORDEM=@codordem)";
                        comm.ExecuteNonQuery();
                        string newkey = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                        comm.Parameters.AddWithValue("@newkey", newkey);
                        // Adds the lot as consumption on the first order activity of that
                        // structure. The quantity is the lot's net quantity from ZLOTEPRDCOMPL.
                        comm.CommandText = "INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) SELECT TOP 1  @idlote,0,IDATVORDEM,'Base',0,0,@estrutura,@newkey,@coligada,1,@codordem,@idprd,(select top 1  quantidadeliquida from zloteprdcompl(nolock) where idlote=@idlote and codcoligada=@coligada),getdate(),@usuario FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@codordem AND CODESTRUTURA=@estrutura AND CODCOLIGADA=@coligada";
                        comm.ExecuteNonQuery();

                    }
                    catch (Exception err)
                    {
                        // Apostrophes are removed, then the message is HTML- and
                        // JavaScript-encoded before it goes into the toastr string.
                        string errormsg = err.Message.Replace("'", "");
                        conn2.Close();
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(errormsg)) + "')", true);
                        return;
                    }
                }

                conn2.Close();


                dsBlocos.DataBind();
                updatepanel10.DataBind();
                updatepanel10.Update();

                // Passes null sender and args; listabloco uses neither.
                listabloco(null, null);



            }

        }
        /// <summary>
        /// Moves the order forward based on the status held in the page's hidden field. Status 3
        /// goes to 5. A status below 3 needs at least one attached lot: it creates the order items,
        /// then sets status 3. Any other value above 3 changes nothing.
        /// </summary>
        protected void concluirserrada(object sender, EventArgs e)
        {
            String codordem = Request.QueryString["order"];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            if (status.Value == "3")
            {
                SqlCommand comm = new SqlCommand("UPDATE KORDEM SET STATUS=5 WHERE CODORDEM=@codordem AND CODCOLIGADA=@coligada", conn);
                comm.Parameters.AddWithValue("@codordem", codordem ?? "");
                comm.Parameters.AddWithValue("@coligada", globalcoligada);
                comm.ExecuteNonQuery();
                conn.Close();
                // Redirecting to the same URL reloads the page with a GET, so the new status and
                // grids are read again. Response.Redirect(string) also ends the response.
                Response.Redirect(Request.Url.ToString());
            }
            else if (Convert.ToInt32(status.Value) < 3)
            {
                // Returns '1' when the order has any lot in ZKITEMMP and null when it has none.
                SqlCommand comm = new SqlCommand("SELECT TOP 1 '1' FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@coligada", conn);
                comm.Parameters.AddWithValue("@codordem", codordem ?? "");
                comm.Parameters.AddWithValue("@coligada", globalcoligada);
                string ok = (string)comm.ExecuteScalar();
                if (ok != "1")
                {
                    conn.Close();
                    Response.Redirect(Request.Url.ToString());
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Antes de iniciar o apontamento, você deve selecionar as chapas e os produtos gerados !').css('width','500px')", true);
                }
                else
                {
                    // insereitmordem opens its own connection. On failure it has already rolled
                    // back and shown the error, so this method only closes its connection and
                    // stops before changing the status.
                    if (!insereitmordem()) { conn.Close(); return; }

                    SqlCommand inscom = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@codordem AND CODCOLIGADA=@coligada", conn);
                    inscom.Parameters.AddWithValue("@codordem", codordem ?? "");
                    inscom.Parameters.AddWithValue("@coligada", globalcoligada);
                    inscom.ExecuteNonQuery();
                    conn.Close();
                    Response.Redirect(Request.Url.ToString());
                }
            }
        }
        /// <summary>
        /// Creates one KITEMORDEM row for each distinct structure among the order's attached lots,
        /// numbered 1, 2, 3 in the order the rows are read. For example, two structures give items
        /// 1 and 2. Returns false only when an insert failed and was rolled back.
        /// </summary>
        protected bool insereitmordem()
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            int iditemordem = 1;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand comm = new SqlCommand("SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada GROUP BY CODESTRUTURA", conn);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            SqlDataReader sqldr = comm.ExecuteReader();
            DataTable ret = new DataTable();
            // The reader's rows are loaded into a DataTable, so the loop below works on memory and
            // not on the open reader.
            ret.Load(sqldr);
            if (ret.Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Antes de iniciar o apontamento, você deve selecionar as chapas e os produtos gerados !').css('width','500px')", true);
            }
            else
            {
                // the items go in together: one that fails takes back the ones before it
                SqlTransaction tr = conn.BeginTransaction();
                foreach (DataRow dr in ret.Rows)
                {
                    SqlCommand inscom = new SqlCommand("INSERT INTO KITEMORDEM (CODCOLIGADA, CODFILIAL, CODORDEM, IDITEMORDEM,CODESTRUTURA, CODMODELO, QTDEPERDAEFET, TIPOAPONTAMENTO) VALUES (@coligada,1,@ordem,@iditemordem,@estrutura,'Base',0,4)", conn, tr);
                    inscom.Parameters.AddWithValue("@coligada", Session["codcoligada"].ToString());
                    inscom.Parameters.AddWithValue("@ordem", ordem ?? "");
                    inscom.Parameters.AddWithValue("@iditemordem", iditemordem);
                    inscom.Parameters.AddWithValue("@estrutura", dr["CODESTRUTURA"]);
                    try
                    {
                        inscom.ExecuteNonQuery();
                    }
                    catch (Exception err)
                    {
                        // Rolling back removes the items already inserted in this loop, so either
                        // all structures get an item or none do.
                        tr.Rollback();
                        conn.Close();
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(err.Message.TrimEnd())) + "')", true);
                        return false;
                    }
                    iditemordem++;
                }
                tr.Commit();
            }
            conn.Close();
            return true;
        }
        /// <summary>
        /// Builds consumption rows from the view VWZALTATOR902 for this order, one row per view
        /// row, marked as created by 'Ficha'. It then raises the order status to 3 if it is below
        /// 3.
        /// </summary>
        protected void gerafichapadrao()
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string ordem = Request.QueryString["order"];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand comm = new SqlCommand("SELECT * FROM VWZALTATOR902 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            SqlDataReader sqldr = comm.ExecuteReader();
            DataTable ret = new DataTable();
            ret.Load(sqldr);
            foreach (DataRow dr in ret.Rows)
            {
                string newkey = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                object idlote;
                // An empty IDLOTE becomes DBNull.Value, so the column is stored as NULL rather
                // than as an empty string.
                if (dr["IDLOTE"].ToString() == "") idlote = DBNull.Value; else idlote = dr["IDLOTE"].ToString();
                SqlCommand inscom = new SqlCommand("INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(@idlote,@qtdunitaria,1,'Base',0,0,@estrutura,@newkey,@coligada,1,@ordem,@idproduto,@totalconsumo,getdate(),'Ficha')", conn);
                inscom.Parameters.AddWithValue("@idlote", idlote);
                // Numbers are sent as text with the decimal comma turned into a dot. For example,
                // 1,25 is sent as "1.25".
                inscom.Parameters.AddWithValue("@qtdunitaria", dr["QTDUNITARIA"].ToString().Replace(",", "."));
                inscom.Parameters.AddWithValue("@estrutura", dr["CODESTRUTURA"]);
                inscom.Parameters.AddWithValue("@newkey", newkey);
                inscom.Parameters.AddWithValue("@coligada", globalcoligada);
                inscom.Parameters.AddWithValue("@ordem", ordem ?? "");
                inscom.Parameters.AddWithValue("@idproduto", dr["IDPRODUTO"]);
                inscom.Parameters.AddWithValue("@totalconsumo", dr["TOTALCONSUMO"].ToString().Replace(",", "."));
                inscom.ExecuteNonQuery();

            }
            SqlCommand comm2 = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada AND STATUS<3", conn);
            comm2.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm2.Parameters.AddWithValue("@coligada", globalcoligada);
            comm2.ExecuteNonQuery();
            conn.Close();
            dsConsumo.DataBind();
            UpdatePanel1.DataBind();
            UpdatePanel1.Update();
        }




        /// <summary>
        /// The first parameter receives the order code and the second the company code, in the
        /// order the data source declares them.
        /// </summary>
        protected void dsCarga_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            string codordem = Request.QueryString["order"];
            e.Command.Parameters[0].Value = codordem;
            e.Command.Parameters[1].Value = Session["codcoligada"].ToString();
        }
        /// <summary>
        /// Same two parameters as dsCarga, for the finished-product source.
        /// </summary>
        protected void dsProdutoAcabado_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            string codordem = Request.QueryString["order"];
            e.Command.Parameters[0].Value =   codordem;
            e.Command.Parameters[1].Value = Session["codcoligada"].ToString();
        }
        /// <summary>
        /// Loads the lots of the product selected in DropDownList6 into the lot list and refreshes
        /// its panel.
        /// </summary>
        protected void listalote(object sender, EventArgs e)
        {
            string codordem = Request.QueryString["order"];
            dsLotesDisponiveis.SelectCommand = @"SELECT Z.IDLOTE,  RGLOTE NUMLOTE
                 FROM ZLOTEPRDCOMPL Z(NOLOCK)
                 WHERE  Z.CODCOLIGADA=@codcoligada AND Z.IDPRD= @idprd order by NUMLOTE";
            dsLotesDisponiveis.SelectParameters.Clear();
            dsLotesDisponiveis.SelectParameters.Add("codcoligada", globalcoligada);
            dsLotesDisponiveis.SelectParameters.Add("idprd", DropDownList6.SelectedValue);
            dsLotesDisponiveis.DataBind();
            UpdatePanel9.DataBind();
            UpdatePanel9.Update();
        }
        protected void dpAcabado_SelectedIndexChanged(object sender, EventArgs e)
        {
            return;
        }
        /// <summary>
        /// Reads the selected product's length and width and only accepts values above zero. A
        /// length found fills both size fields and makes them read-only. No length clears them and
        /// makes them editable.
        /// </summary>
        protected void DropDownList6_SelectedIndexChanged(object sender, EventArgs e)
        {
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand comm = new SqlCommand("SELECT top 1 CAST(COMPRIMENTO AS VARCHAR) FROM TPRD(NOLOCK) WHERE COMPRIMENTO>0 AND  IDPRD=@idprd AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@idprd", DropDownList6.SelectedValue);
            comm.Parameters.AddWithValue("@coligada", Session["codcoligada"].ToString());
            string comprimento = (string)comm.ExecuteScalar();
            comm.CommandText = "SELECT top 1 CAST(LARGURA AS VARCHAR) FROM TPRD(NOLOCK) WHERE LARGURA>0 AND  IDPRD=@idprd AND CODCOLIGADA=@coligada";
            string altura = (string)comm.ExecuteScalar();
            conn.Close();
            if (comprimento != null && comprimento != "")
            {
                // A null width joins the string as empty text. A product with a length but no
                // width therefore gets an empty height field that is still read-only.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "$('#comprimento').val('" + comprimento + "');$('#altura').val('" + altura + "');$('#comprimento').attr('readonly','true');$('#altura').attr('readonly','true');", true);
            }
            else
            {

                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "$('#comprimento').val('');$('#altura').val('');$('#comprimento').removeAttr('readonly');$('#altura').removeAttr('readonly');", true);
            }

        }
        /// <summary>
        /// Adds a finished product to the order. If a new lot name is typed, it wins and marks the
        /// lot as -1. Otherwise an existing lot id from the hidden field is used. With neither, the
        /// lot stays "0" with an empty number.
        /// </summary>
        protected void inserepa(object sender, EventArgs e)
        {
            if (qtdund.Text == "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "msg", "toastr.warning('Informe a Quantidade de Unidades !')", true);
            }
            else
            {

                String codordem = Request.QueryString["order"];

                string lote = "0";
                string numlote = "";
                string idloteorigem = "0";

                DAO dao = new DAO();
                SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                conn.Open();

                if (idloteexistente.Value != "" && novolote.Text == "")
                {
                    lote = idloteexistente.Value;
                    numlote = completelote.Text;

                }
                if (novolote.Text != "")
                {
                    numlote = novolote.Text;
                    lote = "-1";
                }

                string valorcomprimento;
                string profundidade;
                string espessura;

                // With no typed length, all three sizes come from the product record.
                // DBNull.ToString gives an empty string, so a missing value is stored as empty
                // text.
                if (comprimento.Text == "")
                {
                    SqlCommand comm2 = new SqlCommand("SELECT COMPRIMENTO FROM TPRD(NOLOCK) WHERE IDPRD=@idprd AND CODCOLIGADA=@coligada", conn);
                    comm2.Parameters.AddWithValue("@idprd", DropDownList6.SelectedValue);
                    comm2.Parameters.AddWithValue("@coligada", globalcoligada);
                    valorcomprimento = comm2.ExecuteScalar().ToString();
                    comm2.CommandText = "SELECT LARGURA FROM TPRD(NOLOCK) WHERE IDPRD=@idprd AND CODCOLIGADA=@coligada";
                    profundidade = comm2.ExecuteScalar().ToString();
                    comm2.CommandText = "SELECT ESPESSURA FROM TPRD(NOLOCK) WHERE IDPRD=@idprd AND CODCOLIGADA=@coligada";
                    espessura = comm2.ExecuteScalar().ToString();
                }
                else
                {
                    // Typed length and height are used as given. Only ESPESSURA is read from the
                    // product, because the command text set at creation is replaced before it
                    // runs. An empty thickness stops the insert.
                    valorcomprimento = comprimento.Text;
                    profundidade = altura.Text;
                    SqlCommand comm2 = new SqlCommand("SELECT COMPRIMENTO FROM TPRD(NOLOCK) WHERE IDPRD=@idprd AND CODCOLIGADA=@coligada", conn);
                    comm2.Parameters.AddWithValue("@idprd", DropDownList6.SelectedValue);
                    comm2.Parameters.AddWithValue("@coligada", globalcoligada);
                    comm2.CommandText = "SELECT ESPESSURA FROM TPRD(NOLOCK) WHERE IDPRD=@idprd AND CODCOLIGADA=@coligada";
                    espessura = comm2.ExecuteScalar().ToString();
                    if (espessura == "")
                    {
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "alert('Produto Acabado sem espessura no cadastro !');", true);
                        return;
                    }
                }

                // The structure code comes from any lot already attached, as in the labour and
                // stop handlers.
                SqlCommand comm = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn);
                comm.Parameters.AddWithValue("@ordem", codordem ?? "");
                comm.Parameters.AddWithValue("@coligada", globalcoligada);

                string estrutura = (string)comm.ExecuteScalar();


                if (estrutura == null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "alert('Chapas não atreladas a nenhuma Ficha-Técnica');", true);
                }
                else
                {
                    // IDITEMORDEM is fixed at 1, QTD at 0 and IDLOTEORIGEM at "0"; sizes are sent
                    // with the decimal comma turned into a dot.
                    SqlCommand inscom = new SqlCommand("INSERT INTO ZKITEMPA (IDLOTEORIGEM, IDITEMORDEM, CODCOLIGADA,IDPRD,  CODORDEM, CODESTRUTURA, IDLOTE,QTD,COMPRIMENTO, ALTURA, QTDUND, ESPESSURA , NUMEROLOTE )  VALUES (@idloteorigem, 1,@coligada,@idprd,@ordem,@estrutura,@lote,0,@comprimento,@altura,@qtdund,@espessura,@numlote)", conn);
                    inscom.Parameters.AddWithValue("@idloteorigem", idloteorigem);
                    inscom.Parameters.AddWithValue("@coligada", Session["codcoligada"].ToString());
                    inscom.Parameters.AddWithValue("@idprd", DropDownList6.SelectedValue);
                    inscom.Parameters.AddWithValue("@ordem", codordem ?? "");
                    inscom.Parameters.AddWithValue("@estrutura", estrutura);
                    inscom.Parameters.AddWithValue("@lote", lote);
                    inscom.Parameters.AddWithValue("@comprimento", valorcomprimento.Replace(",", "."));
                    inscom.Parameters.AddWithValue("@altura", profundidade.Replace(",", "."));
                    inscom.Parameters.AddWithValue("@qtdund", qtdund.Text);
                    inscom.Parameters.AddWithValue("@espessura", espessura.Replace(",", "."));
                    inscom.Parameters.AddWithValue("@numlote", numlote);
                    try
                    {
                        inscom.ExecuteNonQuery();
                        conn.Close();
                        dsCarga.DataBind();
                        GridView5.DataBind();
                        updatepanel12.DataBind();
                        updatepanel12.Update();
                    }
                    catch (Exception err)
                    {
                        conn.Close();
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(err.Message)) + "');", true);
                    }
                }
            }
        }
        /// <summary>
        /// Removes one finished-product row by its ZKITEMPA ID from CommandArgument, limited to
        /// this order and company, then redraws the products grid.
        /// </summary>
        protected void removepa(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            string ordem = Request.QueryString["order"];
            String id = b.CommandArgument;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand comm = new SqlCommand("DELETE FROM ZKITEMPA WHERE ID=@id AND CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@id", id);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            int numrows = comm.ExecuteNonQuery();
            conn.Close();
            dsCarga.DataBind();
                    GridView5.DataBind();
            updatepanel12.DataBind();
            updatepanel12.Update();
        }
        /// <summary>
        /// Lists the movements tied to the order, newest IDMOV first. These are the ones referenced
        /// from KMOVESTOQUE for this order, plus the one stored in KORDEM.IDMOVNFT. UNION ALL keeps
        /// a movement twice if it is reached both ways.
        /// </summary>
        protected void buscamov(object sender, EventArgs e)
        {
            String codordem = Request.QueryString["order"];
            dsMov.SelectCommand = "SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV,USUARIOCRIACAO,\r\n                                        (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME \r\n                                               FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND IDMOV IN(SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @codordem)  UNION ALL  SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO,          (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV = TMOV.CODTMV AND CODCOLIGADA = TMOV.CODCOLIGADA) NOME     FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND IDMOV IN(SELECT IDMOVNFT FROM KORDEM(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @codordem)  ORDER BY IDMOV DESC";
            dsMov.SelectParameters.Clear();
            dsMov.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
            dsMov.SelectParameters.Add("codordem", codordem ?? "");
            dsMov.DataBind();
            tablemov.DataBind();
            UpdatePanelMov.DataBind();
            UpdatePanelMov.Update();
        }


        /// <summary>
        /// Sets one lot's quantity in both KATVORDEMMP and ZKITEMMP. The new value is posted in a
        /// field named "Z@" plus the lot id; for lot 57 it is read from Request["Z@57"]. If that
        /// field is missing, Replace throws. No panel is refreshed afterwards.
        /// </summary>
        protected void changeqtd(object sender, EventArgs e)
        {
            // Alteracao baixa mp
            Button b = (Button)sender;
            string ordem = Request.QueryString["order"];
            String id = b.CommandArgument;
            string qtd = Request["Z@" + id];
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlCommand comm = new SqlCommand("UPDATE KATVORDEMMP SET QUANTIDADE=@qtd WHERE IDLOTE=@id AND CODORDEM=@ordem AND CODCOLIGADA=@coligada", conn);
            comm.Parameters.AddWithValue("@qtd", qtd.Replace(",", "."));
            comm.Parameters.AddWithValue("@id", id);
            comm.Parameters.AddWithValue("@ordem", ordem ?? "");
            comm.Parameters.AddWithValue("@coligada", globalcoligada);
            int numrows = comm.ExecuteNonQuery();
            // Reuses the bound parameters, so both tables get the same quantity for the same lot.
            comm.CommandText = "UPDATE ZKITEMMP SET QTDE=@qtd WHERE IDLOTE=@id AND CODORDEM=@ordem AND CODCOLIGADA=@coligada";
            numrows = comm.ExecuteNonQuery();
            conn.Close();
            return;
        }


        protected void GridView5_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }
        /// <summary>
        /// Sums column 7 of the products grid into the footer. Each cell is parsed with
        /// decimal.Parse under the current culture, so the cells must hold plain numbers. For
        /// example, 1.50 and 2.25 give 3.75.
        /// </summary>
        protected void GridView5_DataBound(object sender, EventArgs e)
        {
            decimal totalm2 = 0;

            foreach (GridViewRow myrow in GridView5.Rows)
            {
                decimal qtdstock = decimal.Parse(myrow.Cells[7].Text);
                totalm2 = totalm2 + qtdstock;
            }
            GridViewRow footerRow = GridView5.FooterRow;
            if (footerRow != null)
            {
                // The footer's first cell spans all 11 columns. Cells 10 down to 1 are removed
                // from the highest index first, so removing one does not shift the indexes still
                // to be removed. The footer must have 11 cells.
                footerRow.Cells[0].ColumnSpan = 11;
                footerRow.Cells[0].HorizontalAlign = HorizontalAlign.Center;
                footerRow.Cells.RemoveAt(10);
                footerRow.Cells.RemoveAt(9);
                footerRow.Cells.RemoveAt(8);
                footerRow.Cells.RemoveAt(7);
                footerRow.Cells.RemoveAt(6);
                footerRow.Cells.RemoveAt(5);
                footerRow.Cells.RemoveAt(4);
                footerRow.Cells.RemoveAt(3);
                footerRow.Cells.RemoveAt(2);
                footerRow.Cells.RemoveAt(1);

                footerRow.Cells[0].Text = string.Format("Total M2: {0:n2}", totalm2.ToString());
            }
        }

    }
}
