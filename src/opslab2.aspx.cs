/*
 * Lists production orders from KORDEM whose FINALIDADE is SINTETICO, and deletes a chosen order
 * along with its dependent rows. btnBusca_Click picks one of five filters, sets its parameter
 * through DefineParametro and replaces the SqlDataSource query. It then rebinds the grid,
 * refreshes its update panel and re-initialises the client-side DataTable. excluiserrada removes
 * an order's rows from a series of tables inside one transaction, lots first and the KORDEM row
 * last, and reloads the page on success.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;

namespace Zaltator
{
    public partial class opslab2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binds once if nothing is bound yet, so HeaderRow exists and can be moved into thead.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        /// <summary>
        /// Replaces any select parameter of the same name, so repeat searches never add a
        /// duplicate; e.g. two calls with filtrocoligada leave one parameter holding the second
        /// value.
        /// </summary>
        private void DefineParametro(string nome, string valor)
        {
            Parameter existente = dsCarga.SelectParameters[nome];
            if (existente != null)
                dsCarga.SelectParameters.Remove(existente);
            dsCarga.SelectParameters.Add(nome, valor);
        }

        /// <summary>
        /// Shared by several buttons: CommandArgument hoje, semana or mes picks a date range within
        /// the session company, and any other argument falls through to the typed order code, then
        /// to the typed date.
        /// </summary>
        protected void btnBusca_Click(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            string argumento = bt.CommandArgument;
            if (argumento == "hoje")
            {
                // Today: the day, month and year of DTHRINICIALORIGINAL must all match the server
                // date; results are listed newest first.
                DefineParametro("filtrocoligada", Session["codcoligada"].ToString());
                // The CASE turns STATUS 5, 0, 2 and 3 into labels and leaves any other value as
                // NULL; STATUSNFT is Sim when IDMOVNFT has a value and Não otherwise.
                dsCarga.SelectCommand = "SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' " +
                                              "WHEN STATUS = 0 THEN 'Criada'"+
                                              "WHEN STATUS = 2 THEN 'Liberada'"+
                                              "WHEN STATUS = 3 THEN 'Apontamento'"+
                        "END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT "+
                        "FROM KORDEM(NOLOCK) WHERE FINALIDADE='SINTETICO' AND CODCOLIGADA=@filtrocoligada"+
                        " AND DAY(DTHRINICIALORIGINAL)=DAY(GETDATE()) AND MONTH(DTHRINICIALORIGINAL)=MONTH(GETDATE()) "+
                        "AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.DataBind();
                // Rebinding runs the new query and builds a new header row, which is why
                // TableSection is set again next.
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                // Sends this panel's new content back in the partial postback.
                UpdatePanel2.Update();
                // DataTables needs the thead set above; this call gives a 400-pixel scrolling
                // table with a fixed header, no paging and Portuguese labels.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, " +
                                                                   "language: {'info':'Total de _END_ Registro(s)', " +
                                                                   " 'emptyTable':'Nenhum registro para exibir.',}});", true);
            }

            else if (argumento == "semana")
            {
                // This week: SQL Server's DATEPART(week) starts week 1 on January 1 and depends on
                // the DATEFIRST setting, and the YEAR test keeps out the same week number from
                // other years.
                DefineParametro("filtrocoligada", Session["codcoligada"].ToString());
                dsCarga.SelectCommand = "SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' " +
                                              "WHEN STATUS = 0 THEN 'Criada'" +
                                              "WHEN STATUS = 2 THEN 'Liberada'" +
                                              "WHEN STATUS = 3 THEN 'Apontamento'" +
                        "END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT " +
                        "FROM KORDEM(NOLOCK) WHERE FINALIDADE='SINTETICO' AND CODCOLIGADA=@filtrocoligada" +
                        " AND " +
                        "DATEPART(week,DTHRINICIALORIGINAL) = DATEPART(WEEK,GETDATE())" +
                        " AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, " +
                                                                   "language: {'info':'Total de _END_ Registro(s)', " +
                                                                   " 'emptyTable':'Nenhum registro para exibir.',}});", true);

            }

            else if (argumento == "mes")
            {


                // This month: the month and year must both match today's.
                DefineParametro("filtrocoligada", Session["codcoligada"].ToString());
                dsCarga.SelectCommand = "SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' " +
                                              "WHEN STATUS = 0 THEN 'Criada'" +
                                              "WHEN STATUS = 2 THEN 'Liberada'" +
                                              "WHEN STATUS = 3 THEN 'Apontamento'" +
                        "END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT " +
                        "FROM KORDEM(NOLOCK) WHERE FINALIDADE='SINTETICO' AND CODCOLIGADA=@filtrocoligada" +
                        " AND MONTH(DTHRINICIALORIGINAL)=MONTH(GETDATE()) "+
                        "AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, " +
                                                                   "language: {'info':'Total de _END_ Registro(s)', " +
                                                                   " 'emptyTable':'Nenhum registro para exibir.',}});", true);
            }
            else if (Request.Form["input_serrada"].Length > 1)
            {
                // Reached when no known argument was given and the order box holds more than one
                // character; a one-character entry such as 7 is skipped, and the date box is tried
                // instead. This filter matches the order code and ORIGEM ZALTATOR, not the session
                // company.
                DefineParametro("filtroordem", Request.Form["input_serrada"]);
                dsCarga.SelectCommand = "SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' " +
                                              "WHEN STATUS = 0 THEN 'Criada'" +
                                              "WHEN STATUS = 2 THEN 'Liberada'" +
                                              "WHEN STATUS = 3 THEN 'Apontamento'" +
                        "END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT " +
                        "FROM KORDEM(NOLOCK) WHERE FINALIDADE='SINTETICO' AND CODORDEM=@filtroordem AND ORIGEM='ZALTATOR'  ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, " +
                                                                   "language: {'info':'Total de _END_ Registro(s)', " +
                                                                   " 'emptyTable':'Nenhum registro para exibir.',}});", true);
            }
            else if (Request.Form["input_data"].Length > 1)
            {

                // The typed date is passed as text and compared with the date part of
                // DTHRINICIALORIGINAL, so every order started that day matches whatever its time;
                // like the order search, it does not filter by company.
                DefineParametro("filtrodata", Request.Form["input_data"]);
                dsCarga.SelectCommand = "SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' " +
                                              "WHEN STATUS=0 THEN 'Criada'" +
                                              "WHEN STATUS=2 THEN 'Liberada'" +
                                              "WHEN STATUS=3 THEN 'Apontamento'" +
                        "END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='SINTETICO' AND CONVERT(DATE, DTHRINICIALORIGINAL)=@filtrodata  AND ORIGEM='ZALTATOR' ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, " +
                                                                   "language: {'info':'Total de _END_ Registro(s)', " +
                                                                   " 'emptyTable':'Nenhum registro para exibir.',}});", true);
            }
        }

        
        /// <summary>
        /// Deletes the order named in the button's CommandArgument, for the session company, from
        /// every listed table within one transaction.
        /// </summary>
        protected void excluiserrada(object sender, EventArgs e)
        { 
            Button bt = (Button)sender;
            string serrada = bt.CommandArgument;

            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlTransaction tr = conn.BeginTransaction();
            try
            {
            // One command and its two parameters serve every delete; only CommandText changes
            // between them.
            SqlCommand cmd = new SqlCommand("DELETE FROM KITEMORDEMCOMPL WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada",conn, tr);
            cmd.Parameters.AddWithValue("@codordem", serrada);
            cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            cmd.ExecuteNonQuery();
            
            
            // Lot complements and base lots are found through ZLOTEPRDCOMPL, so both must be
            // deleted before the ZLOTEPRDCOMPL rows, or the subquery would find nothing; lots with
            // IDMOV set are kept.
            cmd.CommandText = "DELETE FROM TLOTEPRDCOMPL WHERE CODCOLIGADA=@codcoligada AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL)";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM TLOTEPRD WHERE CODCOLIGADA=@codcoligada AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL)";
            cmd.ExecuteNonQuery();
            
            // Removes only rows with no IDMOV, matching the lots deleted above.
            cmd.CommandText = "DELETE FROM ZLOTEPRDCOMPL WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL ";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM KITEMORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM ZKITEMPA WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM ZKITEMMP WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM KATVORDEMMP WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM KEQPALOC WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "DELETE FROM KPARADAATV WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            //ESSE SEMPRE APAGA POR ÚLTIMO
            cmd.CommandText = "DELETE FROM KORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            // Commits only after every delete has succeeded.
            tr.Commit();
            conn.Close();
            }
            catch
            {
                // a failing delete takes back the ones before it
                tr.Rollback();
                conn.Close();
                // Rethrowing passes the error on after the rollback, so the redirect below does
                // not run.
                throw;
            }
            // Reloading the same URL as a fresh request shows the list without the deleted order,
            // and a browser refresh then does not repeat the post.
            Response.Redirect(Request.Url.ToString());
        }
    }
}
