/*
 * Edits one production order, named by the "order" query-string value, within the company code
 * kept in the session. Grids bound through SqlDataSource controls get the order (or the block)
 * from Selecting handlers, and button handlers insert or delete rows with parameterized ADO.NET
 * commands, then rebind the affected grid and refresh its UpdatePanel. Page_Load has to run before
 * any handler, because it copies the session company code into globalcoligada, which most of the
 * queries filter on. Other handlers advance the order's status, and geranft turns the order's
 * negative stock movements into an XML movement, posts it to an external data-server web service
 * and stores the returned id on the order.
 */
using Zaltator.classes;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Net;

namespace Zaltator
{
    public partial class benefopedit : System.Web.UI.Page
    {
        /// <summary>
        /// Per-request copy of the session company code, filled in Page_Load. A new page instance
        /// is built for each request, so the value is read again every time and stays empty until
        /// Page_Load runs.
        /// </summary>
        private string globalcoligada = "";

        private string globalfilial = "";

        protected void Page_Load(object sender, EventArgs e)
        { 
            // Response.End stops the request here, so the rest of the page only runs for a session
            // flagged as authenticated.
            if (Session["autenticated"] == null)
            {
                Response.Clear();
                Response.Write("Sessão expirada. Feche esta tela e faça novamente o login");
                Response.End();
            }

            // Every later query that uses globalcoligada depends on this assignment, including the
            // postback button handlers, which run after Page_Load.
            globalcoligada = Session["codcoligada"].ToString();

            // Exposes the session user to client script as the global geraluser.
            // JavaScriptStringEncode keeps a quote in the name inside the single-quoted literal.
            Page.ClientScript.RegisterStartupScript(GetType(), "setvar", "var geraluser='" + HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["user"])) + "'", true);

        }

        /// <summary>
        /// Consumption grid query: its first parameter is the order code. When the query string has
        /// no "order", ToString on the null value throws, so the grid cannot load without it.
        /// </summary>
        protected void dsConsumo_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void dsCusto_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// The blocks grid is the only source keyed by the "bloco" query-string value instead of
        /// the order.
        /// </summary>
        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["bloco"].ToString();
        }

        protected void dsMaoObra_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }

        /// <summary>
        /// Deletes one consumption row, whose id comes from the clicked button's CommandArgument.
        /// The grid is rebound only when a row was actually deleted.
        /// </summary>
        protected void removeitem(object sender, EventArgs e)
        {
            Button bexcluir = ((Button)sender);

            string orderid = Request.QueryString["order"];

            string linhatabela = bexcluir.CommandArgument;

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            conn.Open();

            // Only rows of this company that are not yet effected (EFETIVADO=0) and were not
            // written with RECCREATEDBY 'Ficha' can go. 'Ficha' is the marker gerafichapadrao puts
            // on the rows it generates.
            SqlCommand sqlinsert = new SqlCommand("DELETE FROM KATVORDEMMP WHERE IDATVORDEMMATERIAPRIMA=@id AND CODCOLIGADA=@codcoligada AND EFETIVADO=0 AND RECCREATEDBY<>'Ficha' ", conn);
            sqlinsert.Parameters.AddWithValue("@id", linhatabela);
            sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);

            int num = sqlinsert.ExecuteNonQuery();

            // Zero affected rows covers an unknown id, another company, an effected row and a
            // generated row alike, and all of these get the same warning.
            if (num == 0)
            {
                conn.Close();
                Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "toastr.warning('Baixas já efetivadas não podem ser excluídas !');", true);
            }
            else {

                conn.Close();

                dsConsumo.DataBind();
                UpdatePanel1.DataBind();
                UpdatePanel1.Update();
            }
        }

        /// <summary>
        /// Removes a block (lot) from the order. The lot id comes from CommandArgument, and the
        /// order comes from the query string.
        /// </summary>
        protected void removebloco(object sender, EventArgs e)
        {
            Button bexcluir = ((Button)sender);

            string orderid = Request.QueryString["order"];

            string linhatabela = bexcluir.CommandArgument;

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            conn.Open();

            // The correlated subquery limits the delete to orders whose KORDEM status is 0, the
            // status the warning calls CRIADA. A missing order becomes "" and matches nothing, so
            // it ends in the warning too.
            SqlCommand sqlinsert = new SqlCommand("DELETE FROM ZKITEMMP WHERE IDLOTE=@idlote AND CODORDEM=@codordem and codcoligada=@codcoligada AND CODORDEM IN (SELECT CODORDEM FROM KORDEM(NOLOCK) WHERE STATUS=0 AND CODCOLIGADA=ZKITEMMP.CODCOLIGADA AND CODORDEM=ZKITEMMP.CODORDEM)", conn);
            sqlinsert.Parameters.AddWithValue("@idlote", linhatabela);
            sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
            sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);

            int num = sqlinsert.ExecuteNonQuery();

            conn.Close();

            // On success the handler does nothing further here: no grid is rebound.
            if (num == 0)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Blocos só podem ser removidos de Serradas com status CRIADA !').css(\"width\",\"650px\");", true);
            
            }
        }

        /// <summary>
        /// Deletes labor allocations for the order whose CODMO equals the button's CommandArgument.
        /// Every matching row goes, the count is not checked, and the labor grid is always
        /// refreshed.
        /// </summary>
        protected void removemaoobra(object sender, EventArgs e)
        {
            Button bexcluir = ((Button)sender);

            string orderid = Request.QueryString["order"];

            string linhatabela = bexcluir.CommandArgument;

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            conn.Open();

            SqlCommand sqlinsert = new SqlCommand("DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@codordem AND CODMO=@codmo AND CODCOLIGADA=@codcoligada", conn);
            sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
            sqlinsert.Parameters.AddWithValue("@codmo", linhatabela);
            sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);

            sqlinsert.ExecuteNonQuery();

            conn.Close();

            dsMaoObra.DataBind();
            UpdatePanel5.DataBind();
            UpdatePanel5.Update();
        }

        protected void removeparada(object sender, EventArgs e)
        {
            Button bexcluir = ((Button)sender);

            string orderid = Request.QueryString["order"];
            // CommandArgument carries a stop reason code and its start time separated by ';'.
            // Without a ';', reading index 1 throws.
            string[] paradaparametro = bexcluir.CommandArgument.Split(';');

            string linhapcod = paradaparametro[0];
            string linhadtini = paradaparametro[1];

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            conn.Open();

            SqlCommand sqlinsert = new SqlCommand("DELETE FROM KPARADAATV WHERE CODORDEM=@codordem AND CODRAZAO=@codrazao AND DTHRINICIO=@dthrinicio AND CODCOLIGADA=@codcoligada", conn);
            sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
            sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);
            sqlinsert.Parameters.AddWithValue("@codrazao", linhapcod);
            // Convert.ToDateTime parses with the server's current culture. The delete matches
            // DTHRINICIO exactly, so the text must parse back to the stored value.
            sqlinsert.Parameters.AddWithValue("@dthrinicio", Convert.ToDateTime(linhadtini));

            sqlinsert.ExecuteNonQuery();

            conn.Close();

            dsParada.DataBind();
            UpdatePanel8.DataBind();
            UpdatePanel8.Update();
        }

        /// <summary>
        /// Adds a consumption (raw material) row for the product picked in DropDownList1 and the
        /// beneficiation picked in dpBeneficiamento.
        /// </summary>
        protected void insereitem(object sender, EventArgs e)
        {

            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string orderid = Request.QueryString["order"];
            // The new row key comes from DAO.NewKey and is requested before any validation below.
            string newidmp = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();

            string meuidprd = "0";
            // A decimal comma is turned into a dot so that SQL Server can convert the string
            // parameter. For example, "2,5" becomes "2.5", while "1.234,5" becomes "1.234.5" and
            // the conversion fails.
            string meuqtdeconsume = qtdconsumo.Text.Replace(",", ".");
            meuidprd = DropDownList1.SelectedValue;

            // Only an empty box is rejected here. Non-numeric text still reaches the insert.
            if (meuqtdeconsume == null || meuqtdeconsume == "" ) { 
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Informe a quantidade do produto !');", true);
                return;
        }
            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            // The structure code is the first KESTRUTURA row with FINALIDADE '2' for the company,
            // not one tied to the chosen product. ExecuteScalar gives null when no such row
            // exists, and the handler stops with a warning.
            SqlCommand sqlestrut = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM KESTRUTURA(NOLOCK) WHERE FINALIDADE='2' AND CODCOLIGADA=@codcoligada", conn);
            sqlestrut.Parameters.AddWithValue("@codcoligada", globalcoligada);
            conn.Open();

            string codestrutura = ((string)sqlestrut.ExecuteScalar());
            if (codestrutura == null)
            {
                conn.Close();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Não foi encontrada Ficha-Técnica que contemple o Beneficiamento deste Bloco/Material !').css('width','600px');", true);
                return;
            }

            // Constraint checking on KATVORDEMMP is switched off for the insert and turned back on
            // after it, whether it succeeds or fails.
            SqlCommand sqlfk = new SqlCommand("ALTER TABLE KATVORDEMMP NOCHECK CONSTRAINT ALL", conn);
            sqlfk.ExecuteNonQuery();

            // INSERT ... SELECT TOP 1 copies the chosen ZZALTATOR404 ID into both IDATVMPRELAC and
            // IDATIVIDADE, with CODFILIAL fixed at 1. If no row matches the selection and company,
            // nothing is inserted and no message is shown.
            SqlCommand sqlinsert = new SqlCommand("INSERT INTO KATVORDEMMP (IDATVMPRELAC, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY, RECCREATEDON) SELECT TOP 1  ID,0,ID,'Base',0,0,@codestrutura,@id,@codcoligada,1,@codordem,@idproduto,@quantidade,getdate(),@usuario, GETDATE() FROM ZZALTATOR404(NOLOCK) WHERE ID=@idbenef  AND CODCOLIGADA=@codcoligada", conn);
            sqlinsert.Parameters.AddWithValue("@codestrutura", codestrutura);
            sqlinsert.Parameters.AddWithValue("@id", newidmp);
            sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);
            sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
            sqlinsert.Parameters.AddWithValue("@idproduto", meuidprd);
            sqlinsert.Parameters.AddWithValue("@quantidade", meuqtdeconsume);
            sqlinsert.Parameters.AddWithValue("@usuario", usuario);
            sqlinsert.Parameters.AddWithValue("@idbenef", dpBeneficiamento.SelectedValue);

            try
            {
                sqlinsert.ExecuteNonQuery();
            }
            finally
            {
                new SqlCommand("ALTER TABLE KATVORDEMMP CHECK CONSTRAINT ALL", conn).ExecuteNonQuery();
            }

            conn.Close();

            // Rebinding the source and the panel, then calling Update, redraws only UpdatePanel1
            // in the partial postback.
            dsConsumo.DataBind();
            UpdatePanel1.DataBind();
            UpdatePanel1.Update();

        }

        /// <summary>
        /// Allocates the labor code picked in DropDownList2 to the beneficiation record picked in
        /// DropDownList4.
        /// </summary>
        protected void inseremaoobra(object sender, EventArgs e)
        {

            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string orderid = Request.QueryString["order"];

            string meucodmo = "0";
            string meusmoativ = DropDownList2.SelectedValue;


            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            // Unlike the consumption and stop inserts, the structure code here comes from the view
            // row with the same id as the DropDownList4 selection.
            SqlCommand sqlestrut = new SqlCommand(@"select top 1 codestrutura from vwzaltator332 WHERE  id=@id
                                                       AND CODCOLIGADA=@codcoligada", conn);
            sqlestrut.Parameters.AddWithValue("@id", DropDownList4.SelectedValue);
            sqlestrut.Parameters.AddWithValue("@codcoligada", globalcoligada);
            conn.Open();

            string codestrutura = ((string)sqlestrut.ExecuteScalar());
            if (codestrutura == null)
            {
                conn.Close();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Não foi encontrada Ficha-Técnica que contemple o Beneficiamento deste Bloco/Material !').css('width','600px');", true);
                return;
            }

            // meucodmo is always "0" here, so the concatenated value is the constant IDATVORDEM 0.
            // Order, coligada and start and end times are copied from the ZZALTATOR404 row picked
            // in DropDownList4.
            SqlCommand sqlinsert = new SqlCommand("INSERT INTO KMAOOBRAALOC (CODMO,CODMODELO,EFETIVADO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, INDICEPROCESSO, DTHRINICIAL,DTHRFINAL, RECCREATEDON, RECCREATEDBY) SELECT  @codmo,'Base',0,@codestrutura," + meucodmo + ",CODCOLIGADA,1,CODORDEM,ID,DTHRINI,DTHRFIM,getdate(),@usuario FROM ZZALTATOR404(NOLOCK) WHERE ID=@id", conn);
            // The order, company and times come from the ZZALTATOR404 row, not from the query
            // string or globalcoligada. Only the labor code, structure and user are passed in.
            sqlinsert.Parameters.AddWithValue("@codmo", meusmoativ);
            sqlinsert.Parameters.AddWithValue("@codestrutura", codestrutura);
            sqlinsert.Parameters.AddWithValue("@usuario", usuario);
            sqlinsert.Parameters.AddWithValue("@id", DropDownList4.SelectedValue);

            sqlinsert.ExecuteNonQuery();

            conn.Close();

            dsMaoObra.DataBind();
            UpdatePanel5.DataBind();
            UpdatePanel5.Update();

        }

        /// <summary>
        /// Records a stop for the order, using the reason in DropDownList3, the agent in
        /// DropDownList5, the start and end text boxes and the observation box.
        /// </summary>
        protected void insereparada(object sender, EventArgs e)
        {

            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string orderid = Request.QueryString["order"];

            string meucodmo = "0";

            // The text boxes are read as is. An empty box later makes Convert.ToDateTime("") throw
            // inside the try block below.
            string meudtini = dthrparadainicio.Text;
            string meudtfim = dthrparadafim.Text;
            string meutipoparada = DropDownList3.SelectedValue;

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            SqlCommand sqlestrut = new SqlCommand("SELECT TOP 1 CODESTRUTURA FROM KESTRUTURA(NOLOCK) WHERE FINALIDADE='2' AND CODCOLIGADA=@codcoligada", conn);
            sqlestrut.Parameters.AddWithValue("@codcoligada", globalcoligada);
            conn.Open();

            string codestrutura = ((string)sqlestrut.ExecuteScalar());
            if (codestrutura == null)
            {
                conn.Close();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "toastr_message", "toastr.warning('Não foi encontrada Ficha-Técnica que contemple o Beneficiamento deste Bloco/Material !').css('width','600px');", true);
                return;
            }

            // Same as for consumption: constraint checking on KPARADAATV is turned off for this
            // insert and turned back on after it, whether it succeeds or fails.
            SqlCommand sqlfk = new SqlCommand("ALTER TABLE KPARADAATV NOCHECK CONSTRAINT ALL", conn);
            sqlfk.ExecuteNonQuery();

            try
            {
            // IDATVORDEM is fixed at 1 and CODFILIAL at 1. The order comes from the query string,
            // with "" when it is missing.
            SqlCommand sqlinsert = new SqlCommand("INSERT INTO KPARADAATV (CODAGENTE, OBSERVACAO, CODRAZAO,CODMODELO,CODESTRUTURA, IDATVORDEM, CODCOLIGADA, CODFILIAL, CODORDEM, DTHRINICIO,DTHRFIM, RECCREATEDON, RECCREATEDBY) VALUES(@codagente,@observacao,@codrazao,'Base',@codestrutura,1,@codcoligada,1,@codordem,@dthrinicio,@dthrfim,getdate(),@usuario)", conn);
            sqlinsert.Parameters.AddWithValue("@codagente", DropDownList5.SelectedValue);
            sqlinsert.Parameters.AddWithValue("@observacao", observacaoparada.Text);
            sqlinsert.Parameters.AddWithValue("@codrazao", meutipoparada);
            sqlinsert.Parameters.AddWithValue("@codestrutura", codestrutura);
            sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);
            sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
            // Both times are parsed with the server's current culture. A format error propagates
            // after the finally block has re-enabled the constraints.
            sqlinsert.Parameters.AddWithValue("@dthrinicio", Convert.ToDateTime(meudtini));
            sqlinsert.Parameters.AddWithValue("@dthrfim", Convert.ToDateTime(meudtfim));
            sqlinsert.Parameters.AddWithValue("@usuario", usuario);

            sqlinsert.ExecuteNonQuery();
            }
            finally
            {
                new SqlCommand("ALTER TABLE KPARADAATV CHECK CONSTRAINT ALL", conn).ExecuteNonQuery();
            }

            conn.Close();

            dsParada.DataBind();
            UpdatePanel8.DataBind();
            UpdatePanel8.Update();

        }

        /// <summary>
        /// Stops grid query, keyed by the order code and, as with the other grids, failing when
        /// "order" is absent.
        /// </summary>
        protected void dsParada_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["order"].ToString();
        }
        protected void listabloco(object sender, EventArgs e)
        {
        }
        protected void inserebloco(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Moves the order forward according to the status hidden field. "3" becomes status 5 with
        /// the actual end time stamped. Any value below 3 first creates the order items and then
        /// sets status 3. A value above 3 does nothing. For example, "1" becomes 3 after one click,
        /// and once the page reloads showing "3", the next click gives 5.
        /// </summary>
        protected void concluirserrada(object sender, EventArgs e)
        {

            string orderid = Request.QueryString["order"];

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            conn.Open();

            if (status.Value == "3")
            {
                SqlCommand updstat = new SqlCommand("UPDATE KORDEM SET STATUS=5,DTHRFINALEFET=GETDATE() WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn);
                updstat.Parameters.AddWithValue("@codordem", orderid ?? "");
                updstat.Parameters.AddWithValue("@codcoligada", globalcoligada);
                updstat.ExecuteNonQuery();
                conn.Close();
                // Response.Redirect reloads the same URL, so the page comes back with the new
                // status in the hidden field.
                Response.Redirect(Request.Url.ToString());
            }
            else
            {

                // Convert.ToInt32 throws if the hidden field is not numeric.
                if (Convert.ToInt32(status.Value) < 3)
                {
                    // insereitmordem opens its own connection and, on an insert error, shows a
                    // toast and answers false; the status is then left as it is.
                    if (!insereitmordem())
                    {
                        conn.Close();
                        return;
                    }
                    SqlCommand sqlinsert = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn);
                    sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
                    sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);
                    sqlinsert.ExecuteNonQuery();
                    conn.Close();
                    Response.Redirect(Request.Url.ToString());
                }
            }
        }

        /// <summary>
        /// Creates one KITEMORDEM row per distinct CODESTRUTURA among the order's ZKITEMMP blocks,
        /// numbered IDITEMORDEM 1, 2, … in reader order. For example, blocks with structures A, A
        /// and B give two items, 1 for A and 2 for B. An order without blocks inserts nothing and
        /// returns true.
        /// </summary>
        protected bool insereitmordem()
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string orderid = Request.QueryString["order"];

            int controlei = 1;

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            conn.Open();

            SqlCommand sqlconsulta = new SqlCommand("SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada GROUP BY CODESTRUTURA", conn);
            sqlconsulta.Parameters.AddWithValue("@codordem", orderid ?? "");
            sqlconsulta.Parameters.AddWithValue("@codcoligada", globalcoligada);
            SqlDataReader reader1 = sqlconsulta.ExecuteReader();
            DataTable bloco1 = new DataTable();

            // DataTable.Load reads the whole result and closes the reader, which frees the
            // connection for the inserts run inside the loop.
            bloco1.Load(reader1);

            foreach (DataRow ddl1 in bloco1.Rows)
            {
                SqlCommand sqlinsert = new SqlCommand("INSERT INTO KITEMORDEM (CODCOLIGADA, CODFILIAL, CODORDEM, IDITEMORDEM,CODESTRUTURA, CODMODELO, QTDEPERDAEFET, TIPOAPONTAMENTO) VALUES (@codcoligada,1,@codordem,@iditemordem,@codestrutura,'Base',0,4)", conn);
                // Reads the company from the session directly. This is the same value Page_Load
                // put in globalcoligada.
                sqlinsert.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());
                sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
                sqlinsert.Parameters.AddWithValue("@iditemordem", controlei);
                sqlinsert.Parameters.AddWithValue("@codestrutura", ddl1["CODESTRUTURA"]);
                try
                {
                    // If an insert fails, the rows inserted before it are not removed. The method
                    // reports the database message and returns false, so the caller leaves the
                    // status unchanged.
                    sqlinsert.ExecuteNonQuery();
                }
                catch (Exception er)
                {
                    conn.Close();
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(er.Message.TrimEnd()) + "')", true);
                    return false;
                }
                controlei++;
            }

            conn.Close();
            return true;
        }

        /// <summary>
        /// Generates the standard consumption for the order from the VWZALTATOR902 rows, one
        /// KATVORDEMMP row each, marked RECCREATEDBY 'Ficha'. Then it raises the order to status 3
        /// if it is still below that.
        /// </summary>
        protected void gerafichapadrao()
        {
            DAO dao = new DAO();
            string usuario = Session["user"].ToString();
            string orderid = Request.QueryString["order"];

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            conn.Open();

            SqlCommand sqlconsulta = new SqlCommand("SELECT * FROM VWZALTATOR902 WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn);
            sqlconsulta.Parameters.AddWithValue("@codordem", orderid ?? "");
            sqlconsulta.Parameters.AddWithValue("@codcoligada", globalcoligada);
            SqlDataReader reader = sqlconsulta.ExecuteReader();
            DataTable bloco = new DataTable();

            bloco.Load(reader);

            foreach (DataRow ddl in bloco.Rows)
            {
                // Each generated row gets its own key from DAO.NewKey.
                string newidmp = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();

                object lote;

                // A database NULL gives "" through ToString just like an empty value does, so both
                // are written as NULL.
                if (ddl["IDLOTE"].ToString() == "")
                    lote = DBNull.Value;
                else
                    lote = ddl["IDLOTE"];

                // IDATIVIDADE is looked up in KATVORDEM by order, company and structure. With no
                // match the subquery yields NULL for that column.
                SqlCommand sqlinsert = new SqlCommand("INSERT INTO KATVORDEMMP (IDLOTE, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY) VALUES(@idlote,@qtdunitaria,(SELECT TOP 1 IDATVORDEM FROM KATVORDEM(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND CODESTRUTURA=@codestrutura),'Base',0,0,@codestrutura,@id,@codcoligada,1,@codordem,@idproduto,@totalconsumo,getdate(),'Ficha')", conn);
                sqlinsert.Parameters.AddWithValue("@idlote", lote);
                sqlinsert.Parameters.AddWithValue("@qtdunitaria", ddl["QTDUNITARIA"]);
                sqlinsert.Parameters.AddWithValue("@codordem", orderid ?? "");
                sqlinsert.Parameters.AddWithValue("@codcoligada", globalcoligada);
                sqlinsert.Parameters.AddWithValue("@codestrutura", ddl["CODESTRUTURA"]);
                sqlinsert.Parameters.AddWithValue("@id", newidmp);
                sqlinsert.Parameters.AddWithValue("@idproduto", ddl["IDPRODUTO"]);
                sqlinsert.Parameters.AddWithValue("@totalconsumo", ddl["TOTALCONSUMO"]);

                sqlinsert.ExecuteNonQuery();

            }

            // The STATUS<3 condition leaves an order already at 3 or 5 unchanged. An order at 1
            // moves to 3.
            SqlCommand sqlinsert2 = new SqlCommand("UPDATE KORDEM SET STATUS=3 WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND STATUS<3", conn);
            sqlinsert2.Parameters.AddWithValue("@codordem", orderid ?? "");
            sqlinsert2.Parameters.AddWithValue("@codcoligada", globalcoligada);

            sqlinsert2.ExecuteNonQuery();

            conn.Close();

            dsConsumo.DataBind();
            UpdatePanel1.DataBind();
            UpdatePanel1.Update();

        }

        /// <summary>
        /// Builds and posts one stock-entry movement for the order to the external data-server web
        /// service. On success it stores the returned movement id in KORDEM.IDMOVNFT and reloads
        /// the page. Otherwise it shows the reason as a warning.
        /// </summary>
        protected void geranft(object sender, EventArgs e)
        {
            string codtmv = "";
            string codloc = "";

            string meucodcoligada = Session["codcoligada"].ToString();
            string meuusuario = Session["user"].ToString();
            string meucodfilial = "1";
            string orderid = Request.QueryString["order"];

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // A single command is reused for every query in the method. The @codcoligada and
            // @codordem parameters stay attached while CommandText changes, and @idproduto and
            // @idmovnft are added later as they are needed.
            SqlCommand sqlcmd = new SqlCommand("", conn);
            sqlcmd.Parameters.AddWithValue("@codcoligada", meucodcoligada);
            sqlcmd.Parameters.AddWithValue("@codordem", orderid ?? "");

            conn.Open();

            try
            {
                sqlcmd.CommandText = "SELECT TOP 1 CODTMVENTRADASUBP FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=@codcoligada";
                // When either lookup finds no row, ExecuteScalar returns null and ToString throws.
                // The catch turns that into the parameter warning.
                codtmv = sqlcmd.ExecuteScalar().ToString();

                sqlcmd.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND TIPOLOCAL='A' ";
                codloc = sqlcmd.ExecuteScalar().ToString();
            }
            catch (Exception)
            {
                conn.Close();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('Verifique os parâmetros de tipo de movimento e local de estoque').css('width','500px')", true);
                return;
            }

            // Totals the negative stock movements of the order per product, as positive
            // quantities. For example, -2 and -3 for one product give a single line with QTDE 5.
            sqlcmd.CommandText = "SELECT IDPRODUTO,SUM(ABS(QTDE)) QTDE FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM = @codordem AND CODCOLIGADA =@codcoligada AND QTDE < 0 GROUP BY IDPRODUTO";

            // The reader is loaded into a DataTable so that the connection is free for the
            // per-product queries inside the loop.
            SqlDataReader readervw = sqlcmd.ExecuteReader();
            DataTable moveis = new DataTable();
            moveis.Load(readervw);

            string itens = "";
            string itens2 = "";
            int seq = 1;

            // The product parameter is created once and only its Value changes for each product.
            SqlParameter paramproduto = sqlcmd.Parameters.AddWithValue("@idproduto", DBNull.Value);

            foreach (DataRow dr_mob in moveis.Rows)
            {
                // One TITMMOV item per product. seq gives both NSEQITMMOV and NUMEROSEQUENCIAL,
                // and a decimal comma in the quantity is turned into a dot.
                itens = itens + "  <TITMMOV>\r\n                              <CODCOLIGADA>" + meucodcoligada + "</CODCOLIGADA>\r\n                              <IDMOV>-1</IDMOV>\r\n                              <NSEQITMMOV>" + seq + "</NSEQITMMOV>\r\n                              <CODFILIAL>" + meucodfilial + "</CODFILIAL>\r\n                              <NUMEROSEQUENCIAL>" + seq + "</NUMEROSEQUENCIAL>\r\n                              <IDPRD>" + dr_mob["IDPRODUTO"] + "</IDPRD>\r\n                              <QUANTIDADE>" + dr_mob["QTDE"].ToString().Replace(",", ".") + "</QUANTIDADE>\r\n                              </TITMMOV>";

                paramproduto.Value = dr_mob["IDPRODUTO"];
                sqlcmd.CommandText = "SELECT IDPRODUTO,ABS(QTDE) QTDE, 1 QTCHAPAS, (SELECT TOP 1 IDLOTE FROM TLOTEPRD(NOLOCK) WHERE IDPRD=KMOVESTOQUE.IDPRODUTO AND  NUMLOTE=KMOVESTOQUE.LOTE AND CODCOLIGADA=KMOVESTOQUE.CODCOLIGADA) IDLOTE FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM = @codordem AND CODCOLIGADA =@codcoligada AND QTDE < 0  AND IDPRODUTO=@idproduto";

                SqlDataReader readervw2 = sqlcmd.ExecuteReader();
                DataTable moveis2 = new DataTable();
                moveis2.Load(readervw2);

                // Each negative movement of the product becomes a TITMLOTEPRD line carrying the
                // lot id found in TLOTEPRD and the same seq. That seq ties the lot line to its
                // item, even though all lot lines are placed after all the items in the XML.
                foreach (DataRow dr_mob2 in moveis2.Rows)
                    itens2 = itens2 + "<TITMLOTEPRD >\r\n                                <CODCOLIGADA> " + meucodcoligada + " </CODCOLIGADA>\r\n                                <IDMOV> -1 </IDMOV>\r\n                                <NSEQITMMOV>" + seq + " </NSEQITMMOV>\r\n                                <IDLOTE> " + dr_mob2["IDLOTE"] + " </IDLOTE>\r\n                                <QUANTIDADE2> " + dr_mob2["QTDE"].ToString().Replace(",", ".") + " </QUANTIDADE2>\r\n                               </TITMLOTEPRD > ";

                seq++;
            }

            // The header TMOV carries the parameter-derived CODLOC and CODTMV and today's date in
            // yyyy-MM-dd format. The items, then the lot lines, then TMOVCOMPL follow. The same
            // IDMOV -1 appears in the header and every child element.
            string movimento =
                         "<MovMovimento>" +
                          "<Context>" +
                          "<CodColigada>" + meucodcoligada + "</CodColigada>" +
                          "<CodUsuario>" + meuusuario + "</CodUsuario>" +
                          "<CodSistema>T</CodSistema>" +
                          "</Context>" +
                          "<TMOV>" +
                            "<CODCOLIGADA>" + meucodcoligada + "</CODCOLIGADA>" +
                            "<IDMOV>-1</IDMOV>" +
                            "<CODFILIAL>" + meucodfilial + "</CODFILIAL>" +
                            "<CODLOC>" + codloc + "</CODLOC>" +
                            "<CODTMV>" + codtmv + "</CODTMV>" +
                            "<TIPO>P</TIPO>" +
                            "<STATUS>A</STATUS>" +
                            "<DATAEMISSAO>" + DateTime.Today.ToString("yyyy-MM-dd") + "</DATAEMISSAO>" +
                            "<DATASAIDA>" + DateTime.Today.ToString("yyyy-MM-dd") + "</DATASAIDA>" +
                            "<CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>" +
                            "<DATAMOVIMENTO>" + DateTime.Today.ToString("yyyy-MM-dd") + "</DATAMOVIMENTO>" +
                            "<FLAGPROCESSADO>0</FLAGPROCESSADO>" +
                            "<STSEMAIL>0</STSEMAIL>" +
                            "<INTEGRADOAUTOMACAO>101</INTEGRADOAUTOMACAO>" +
                            "<INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>" +
                          "</TMOV>" +
                          itens +
                          itens2 +
                          "<TMOVCOMPL>" +
                            "<CODCOLIGADA>" + meucodcoligada + "</CODCOLIGADA>" +
                            "<IDMOV>-1</IDMOV>" +
                          "</TMOVCOMPL>" +
                  "</MovMovimento>";

            try
            {
                wstotvs.RM_IwsDataServer wsrm = new wstotvs.RM_IwsDataServer();

                // The service address, user and password are all read from appSettings. Only the
                // service path is fixed in code.
                wsrm.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                wsrm.PreAuthenticate = true;
                wsrm.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);

                string xmlmovimento = "";

                try
                {
                    // The schema for MovMovimentoTBCData is fetched first, with the same context
                    // string that SaveRecord uses. A failure here stops before anything is saved.
                    xmlmovimento = wsrm.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + meucodcoligada + ";CODSISTEMA=T;CODUSUARIO=" + meuusuario);
                }
                catch (Exception er)
                {
                    conn.Close();
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(er.Message.TrimEnd()) + "').css('width','600px')", true);
                    return;
                }

                // The closing root tag is removed from the fetched schema and the opening root tag
                // from the built XML. The built elements are then appended, so they sit inside the
                // schema document's single MovMovimento root.
                movimento = xmlmovimento.Replace("</MovMovimento>", "") + movimento.Replace("<MovMovimento>", "");

                string result = "";

                try
                {
                    result = wsrm.SaveRecord("MovMovimentoTBCData", movimento, "CODCOLIGADA=" + meucodcoligada + ";CODSISTEMA=T;CODUSUARIO=" + meuusuario);
                }
                catch (Exception er)
                {
                    conn.Close();
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(er.Message.TrimEnd()) + "').css('width','600px')", true);
                    return;
                }

                // A result longer than 11 characters is treated as an error text and shown up to
                // the first "===" when that marker is present. A shorter one is taken as
                // "company;movement id".
                if (result.Length > 11)
                {
                    conn.Close();
                    int posresult = result.IndexOf("===");
                    string mensagem = posresult >= 0 ? result.Substring(0, posresult) : result;
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(mensagem.TrimEnd()) + "').css('width','600px')", true);
                    return;
                }
                else
                {
                    // Removing the session company followed by ';' leaves the movement id. For
                    // example, company "1" with result "1;4521" gives "4521".
                    string codmov = result.Replace(Session["codcoligada"].ToString() + ";", "");

                    sqlcmd.CommandText = "UPDATE KORDEM SET IDMOVNFT=@idmovnft WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
                    sqlcmd.Parameters.AddWithValue("@idmovnft", codmov);
                    sqlcmd.ExecuteNonQuery();
                    conn.Close();
                    Response.Redirect(Request.Url.ToString());
                }


            }
            catch (Exception er)
            {
                // Handles anything else thrown in the block, such as building the client, and
                // shows the message cut at "===".
                conn.Close();
                int posmensagem = er.Message.IndexOf("===");
                string mensagem = posmensagem >= 0 ? er.Message.Substring(0, posmensagem) : er.Message;
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alerta", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(mensagem.TrimEnd()) + "')", true);

            }

        }

        /// <summary>
        /// Loads the movements grid on demand. It lists the movements linked to the order through
        /// ZPRODMOV together with the one stored in KORDEM.IDMOVNFT by geranft, with the highest
        /// IDMOV first.
        /// </summary>
        protected void buscamov(object sender, EventArgs e)
        {
            string orderid = Request.QueryString["order"];

            dsMov.SelectCommand = @"SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV,USUARIOCRIACAO,
                                        (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME 
                                               FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND IDMOV IN(SELECT IDMOV FROM ZPRODMOV(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @codordem)  UNION ALL  SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO,          (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV = TMOV.CODTMV AND CODCOLIGADA = TMOV.CODCOLIGADA) NOME     FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND IDMOV IN(SELECT IDMOVNFT FROM KORDEM(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND CODORDEM = @codordem)  ORDER BY IDMOV DESC";
            // The parameters are cleared before they are added, so repeated clicks do not pile up
            // duplicate parameters on the data source.
            dsMov.SelectParameters.Clear();
            dsMov.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
            dsMov.SelectParameters.Add("codordem", orderid ?? "");

            dsMov.DataBind();
            tablemov.DataBind();
            UpdatePanelMov.DataBind();
            UpdatePanelMov.Update();

        }

        /// <summary>
        /// Loads the transfers (ZREPASSE) of lots whose NUMBLORIGEM equals the order, oldest first,
        /// and resolves each motive to its activity description.
        /// </summary>
        protected void getRepasses(object sender, EventArgs e)
        {
            string orderid = Request.QueryString["order"];

            dsRepasse.SelectCommand = @"SELECT A.IDLOTE, RGLOTE, DATAHORA, A.USUARIO, A.OBSERVACAO, A.RECCREATEDON, (SELECT DSCATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE CODCOLIGADA=A.CODCOLIGADA AND CODATIVIDADE=A.CODMOTIVO) MOTIVO  FROM ZREPASSE A(NOLOCK), ZLOTEPRDCOMPL B(NOLOCK) 
                                   WHERE A.CODCOLIGADA=B.CODCOLIGADA AND A.IDLOTE=B.IDLOTE AND  A.CODCOLIGADA = @codcoligada   AND NUMBLORIGEM= @codordem  ORDER BY A.RECCREATEDON";
            // As with the movements, clearing first keeps exactly one copy of each parameter
            // across clicks.
            dsRepasse.SelectParameters.Clear();
            dsRepasse.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
            dsRepasse.SelectParameters.Add("codordem", orderid ?? "");

            dsRepasse.DataBind();
            GridRepasse.DataBind();
            UpdatePanelRepasse.DataBind();
            UpdatePanelRepasse.Update();

        }

        protected void UpdatePanel1_DataBinding(object sender, EventArgs e)
        {

        }

        protected void updatepanel10_DataBinding(object sender, EventArgs e)
        {
            
        }
    }
}
