/*
 * Lists production orders of purpose 'RECORTADOS' from KORDEM in a grid and deletes a chosen order
 * together with everything tied to it. Page_Load makes sure the grid has a header row.
 * btnBusca_Click swaps the data source's SQL and parameters according to the pressed button or
 * posted form fields, rebinds, refreshes the grid's panel and reapplies a client-side table
 * script. excluiserrada runs a chain of deletes and lot-balance updates in one transaction, and
 * AdicionaParametros feeds each statement the order code plus the session values "codcoligada" and
 * "codlocindustria", which both paths depend on.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Security;
using System.Web.Hosting;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace Zaltator
{
    public partial class indtiles : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request, postbacks included. Moving the header into the TableHeader
        /// section makes it render inside a thead element, which the DataTable script registered by
        /// btnBusca_Click needs in order to find the column headers.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binds only when there is no header row yet, so the query is not rerun on a load
            // where the grid already holds rows.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

        }

        /// <summary>
        /// Shared handler for several buttons. CommandArgument "hoje", "semana" or "mes" picks a
        /// period. Any other argument falls through to the posted fields: the order code in
        /// input_serrada is tested first, then the dtinicial/dtfinal range, so a filled code wins
        /// over dates. If nothing matches, the grid is left as it was. Every branch follows the
        /// same sequence: set the SQL, reset the parameters, bind, restore the thead, update the
        /// panel and re-register the script.
        /// </summary>
        protected void btnBusca_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            string parametro = btn.CommandArgument;
            if (parametro == "hoje")
            {
                // DSCSTATUS maps STATUS 5, 0, 2 and 3 to labels, and any other code yields NULL
                // because the CASE has no ELSE. STATUSNFT is 'Sim' once IDMOVNFT is set. "Today"
                // compares day, month and year with GETDATE(), which is the database server's
                // clock rather than the web server's.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT 
FROM KORDEM(NOLOCK) WHERE FINALIDADE='RECORTADOS' AND  CODCOLIGADA=@codcoligada AND DAY(DTHRINICIALORIGINAL)=DAY(GETDATE()) AND MONTH(DTHRINICIALORIGINAL)=MONTH(GETDATE()) AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                // Drops whatever parameters the data source already holds, so only those named by
                // this query are sent. Session "codcoligada" must be set, because ToString() is
                // called on it.
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                dsCarga.DataBind();
                this.GridView1.DataBind();

                // Rebinding recreates the header row, so its section has to be set again or it
                // falls back into the table body.
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                // Sends the grid's panel back in the partial postback so the new rows reach the
                // browser.
                UpdatePanel2.Update();
                
                
                // The panel update replaces the table's HTML, so the DataTable setup has to run
                // again after every search. It fixes the header, scrolls at 400 pixels, turns off
                // paging and sets the total and empty-table texts. All branches use the same key
                // "t".
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);


            }
            else if (parametro == "semana")
            {

                // Week numbers restart each year, hence the extra YEAR test. A week spanning New
                // Year is split: on the second of January, a row from the thirty-first of December
                // has a different year and week number and is left out. DATEPART(week) also
                // follows the server's first-day-of-week setting.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT 
FROM KORDEM(NOLOCK) 
WHERE FINALIDADE='RECORTADOS' AND  CODCOLIGADA=@codcoligada AND  DATEPART(week,DTHRINICIALORIGINAL) = DATEPART(WEEK,GETDATE()) AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                dsCarga.DataBind();
                this.GridView1.DataBind();

                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);

            }
            else if (parametro == "mes")
            {
                // Matches the current calendar month of the current year, newest first.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK) 
WHERE  FINALIDADE='RECORTADOS' and  CODCOLIGADA=@codcoligada AND MONTH(DTHRINICIALORIGINAL)=MONTH(GETDATE()) AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                dsCarga.DataBind();
                this.GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);

            }
            else if (Request.Form["input_serrada"].Length > 1)
            {
                // Looks up a single order by code, restricted to ORIGEM 'ZALTATOR'. There is no
                // ORDER BY here, unlike the period queries.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK)
WHERE FINALIDADE='RECORTADOS' AND  CODCOLIGADA=@codcoligada AND  CODORDEM=@codordem AND ORIGEM='ZALTATOR'  ";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                // The posted code goes in as a parameter, next to the company code from the
                // session.
                dsCarga.SelectParameters.Add("codordem", Request.Form["input_serrada"]);
                dsCarga.DataBind();
                this.GridView1.DataBind();

                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);

            }
            else if (Request.Form["dtinicial"].Length > 1 && Request.Form["dtfinal"].Length > 1)
            {
                // Each date is parsed with Convert.ToDateTime under the server's culture and
                // rewritten as yyyyMMdd. The start therefore means midnight of the first day, and
                // the end is extended with ' 23:59:00' so that the final day is included. Only
                // ORIGEM 'ZALTATOR' rows are returned, unsorted.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS=0 THEN 'Criada'
                                              WHEN STATUS=2 THEN 'Liberada'
                                              WHEN STATUS=3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK)
WHERE FINALIDADE='RECORTADOS' AND  CODCOLIGADA=@codcoligada AND  DTHRINICIALORIGINAL>='" + Convert.ToDateTime(Request.Form["dtinicial"]).ToString("yyyyMMdd") + "' " +
         "AND DTHRINICIALORIGINAL <='" + Convert.ToDateTime(Request.Form["dtfinal"]).ToString("yyyyMMdd") + " 23:59:00'  AND ORIGEM='ZALTATOR' ";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add("codcoligada", Session["codcoligada"].ToString());
                dsCarga.DataBind();
                this.GridView1.DataBind();

                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);

            }





        }


        /// <summary>
        /// Deletes the order given in the button's CommandArgument, together with its stock
        /// movements, their dependent records and its activity rows, and adjusts lot balances, in
        /// one transaction. The steps are ordered so that dependents go before the rows they
        /// reference.
        /// </summary>
        protected void excluiserrada(object sender, EventArgs e)
        {
            // Queues a script that shows the element with class modal2 when this response reaches
            // the browser.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "show_modal", "$('.modal2').show();", true);
            Button button = (Button)sender;
            string codordem = button.CommandArgument;

            // This connection and transaction are shared by every statement below. SqlClient
            // refuses to run a command on a connection with a pending local transaction unless the
            // command is given that transaction, so each command is created with tr.
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlTransaction tr = conn.BeginTransaction();
            try
            {

                // One command is reused for the IDMOV-based deletes, so its parameters are added
                // once and only CommandText changes. Every subquery reads the order's IDMOVs from
                // KMOVESTOQUE, so those rows have to survive until all of these deletes are done.
                SqlCommand scmd = new SqlCommand("", conn, tr);
                AdicionaParametros(scmd, codordem);
                // Starts with the records hanging off the order's stock movements, before the
                // movements themselves.
                scmd.CommandText = @"DELETE FROM TMOVINTEGRACAOEAI WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TMOVCOMPL WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TITMMOVCOMPL WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TMOVFISCAL WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TMOVPAGTO WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();


                scmd.CommandText = @"DELETE FROM TTRBMOV WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TMOVHISTORICO WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();



                scmd.CommandText = @"DELETE FROM TITMMOVFISCAL WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TMOVFISCAL WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TMOVRATCCU WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TITMMOVHISTORICO WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();


                scmd.CommandText = @"DELETE FROM TITMMOVRATCCU WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();


                scmd.CommandText = @"DELETE FROM TITMLOTEPRD WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                // TITMMOV rows must go while KMOVESTOQUE still references them, since KMOVESTOQUE
                // is still needed to supply the IDMOVs. The key is therefore switched off for this
                // one delete. ALTER TABLE runs inside the transaction, so it is rolled back with
                // everything else.
                scmd.CommandText = "ALTER TABLE KMOVESTOQUE NOCHECK CONSTRAINT FKKMOVESTOQUE_TITMMOV";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TITMMOV WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                // Turn the key back on before anything else runs. If the delete above fails, the
                // rollback in the catch undoes the switch, so the key is never left disabled.
                scmd.CommandText = "ALTER TABLE KMOVESTOQUE CHECK CONSTRAINT FKKMOVESTOQUE_TITMMOV";
                scmd.ExecuteNonQuery();

                scmd.CommandText = @"DELETE FROM TMOVLAN WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();


                // The movement header goes after all of its item, fiscal, payment and history
                // records above.
                scmd.CommandText = @"DELETE FROM TMOV WHERE IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                // Deleting the stock movements ends the IDMOV-based chain; after this, the
                // subqueries above would match nothing.
                scmd.CommandText = @"DELETE FROM KMOVESTOQUE WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada ";
                scmd.ExecuteNonQuery();

                // The item complements go before KITEMORDEM is deleted further down.
                scmd.CommandText = @"DELETE FROM KITEMORDEMCOMPL WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
                scmd.ExecuteNonQuery();

                // Takes the produced pieces' area off the lot balance, as
                // QTDUND*(COMPRIMENTO*ALTURA) rounded to 3 places. For example, 4 pieces of 1.2 x
                // 0.6 give 4*0.72 = 2.88. The rows are summed per lot first, because an UPDATE
                // with a join applies only one row to each lot. This reads ZKITEMPA, so it must run
                // before the ZKITEMPA delete below. Only lots at the session's industrial location
                // with a positive SALDOFISICO2 are touched.
                scmd = new SqlCommand(@"UPDATE TLOTEPRDLOC SET SALDOFISICO2 = SALDOFISICO2 - P.M2, SALDOFISICO10 = SALDOFISICO10 - P.M2   FROM TLOTEPRDLOC, (SELECT IDLOTE, CODCOLIGADA, SUM(ROUND(QTDUND*(COMPRIMENTO*ALTURA),3)) M2 FROM ZKITEMPA(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada GROUP BY IDLOTE, CODCOLIGADA) P  WHERE P.IDLOTE=TLOTEPRDLOC.IDLOTE AND P.CODCOLIGADA=TLOTEPRDLOC.CODCOLIGADA AND TLOTEPRDLOC.SALDOFISICO2>0 AND TLOTEPRDLOC.CODLOC=@codlocindustria ", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                // Gives the consumed raw-material QUANTIDADE back to its lot, for the consumption
                // already posted (EFETIVADO=1), summed per lot as above. This reads KATVORDEMMP, so
                // it must come before that table is cleared.
                scmd = new SqlCommand(@"UPDATE TLOTEPRDLOC SET SALDOFISICO2 = SALDOFISICO2 + M.QUANTIDADE  FROM TLOTEPRDLOC, (SELECT IDLOTE, CODCOLIGADA, SUM(QUANTIDADE) QUANTIDADE FROM KATVORDEMMP(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND EFETIVADO=1 GROUP BY IDLOTE, CODCOLIGADA) M  WHERE M.IDLOTE=TLOTEPRDLOC.IDLOTE AND M.CODCOLIGADA=TLOTEPRDLOC.CODCOLIGADA AND TLOTEPRDLOC.CODLOC=@codlocindustria ", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                // From here each statement gets a fresh command, whose parameter collection starts
                // empty, so the parameters are added again. @codlocindustria is unused by these
                // deletes, and SQL Server accepts an unused parameter.
                scmd = new SqlCommand(@"DELETE FROM KITEMORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();


                scmd = new SqlCommand(@"DELETE FROM ZKITEMPA WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                scmd = new SqlCommand(@"DELETE FROM ZKITEMMP WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                scmd = new SqlCommand(@"DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                scmd = new SqlCommand(@"DELETE FROM KATVORDEMMP WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                scmd = new SqlCommand(@"DELETE FROM KEQPALOC WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                scmd = new SqlCommand(@"DELETE FROM KPARADAATV WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                // Activity rows go after their labour, material, equipment and stoppage rows have
                // been deleted.
                scmd = new SqlCommand(@"DELETE FROM KATVORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                // The order row itself goes last, after every row carrying its CODORDEM.
                scmd = new SqlCommand(@"DELETE FROM KORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
                AdicionaParametros(scmd, codordem);
                scmd.ExecuteNonQuery();

                // Makes all deletes and balance changes permanent at once. Once committed,
                // tr.Connection is null, which is what the check in the catch relies on to skip
                // rolling back a finished transaction. Redirecting to the same URL reloads the
                // page with a plain request, so the grid is rebuilt without the deleted order.
                tr.Commit();
                conn.Close();
                Response.Redirect(Request.Url.ToString()); ;

            }
            catch (Exception er)
            {
                // The error text goes into a read-only box inside its own UpdatePanel. That panel
                // has to be updated explicitly for the partial postback to show it. A failing step
                // rolls back the steps before it, the foreign key switch included.
                if (tr.Connection != null) tr.Rollback();
                // The connection is closed on both paths, here only after the rollback has used
                // it.
                conn.Close();
                msg_erro.Visible = true;
                msg_erro.Text = er.Message;
                msg_erro.ReadOnly = true;
                panel_erro.Update();
            }
        }

        /// <summary>
        /// AddWithValue infers each SQL type from the value, and the session values arrive as
        /// object. A missing session key gives a null Value, which SqlClient treats as a parameter
        /// that was not supplied. The statement then fails, and excluiserrada's catch rolls
        /// everything back.
        /// </summary>
        private void AdicionaParametros(SqlCommand cmd, string codordem)
        {
            cmd.Parameters.AddWithValue("@codordem", codordem);
            cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            cmd.Parameters.AddWithValue("@codlocindustria", Session["codlocindustria"]);
        }
    }
}
