/*
 * Lists strip production orders, which are KORDEM rows with FINALIDADE TIRAS, in GridView1, and
 * deletes an order together with its items and unmoved lots. Several buttons share btnBusca_Click:
 * its CommandArgument picks a fixed period for the session's company, and otherwise the posted
 * order-number field or date range sets the select command of dsCarga. Every search rebinds the
 * grid, refreshes UpdatePanel2 and applies the DataTable script again. excluiserrada removes the
 * order's rows table by table in one transaction.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Configuration;

using System.Collections.Generic;



using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Zaltator
{
    public partial class strips : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only when the header row is missing makes HeaderRow available, so the grid
            // renders a thead section.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }


        protected void btnBusca_Click(object sender, EventArgs e)
        {
            // The clicked button's CommandArgument, not its ID, selects which search runs.
            Button thisButton = (Button)sender;

            string temp = thisButton.CommandArgument;

            if (temp == "hoje")
            {
                // Today means the same day, month and year for DTHRINICIALORIGINAL as for GETDATE.
                // The CASE gives text only for STATUS 0, 2, 3 and 5, so any other status leaves
                // DSCSTATUS NULL, and STATUSNFT tells whether IDMOVNFT is set.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='TIRAS' AND CODCOLIGADA=" + Session["codcoligada"].ToString() + " AND DAY(DTHRINICIALORIGINAL)=DAY(GETDATE()) AND MONTH(DTHRINICIALORIGINAL)=MONTH(GETDATE()) AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.DataBind();
                GridView1.DataBind();
                // DataBind rebuilds the header row, so the thead section must be set again after
                // every rebind.
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                // This asks UpdatePanel2 to re-render in this postback.
                UpdatePanel2.Update();
                // The replaced table markup has no DataTables setup, so the plugin is applied
                // again to every .table element with a fixed header, a 400 pixel scroll area and
                // no paging.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);
            }
            else if (temp == "semana")
            {

                // The week match uses DATEPART(week), which depends on the server's DATEFIRST
                // setting, together with the same year.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='TIRAS' AND CODCOLIGADA=" + Session["codcoligada"].ToString() + " AND  DATEPART(week,DTHRINICIALORIGINAL) = DATEPART(WEEK,GETDATE()) AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);
            }
            else if (temp == "mes")
            {
                // This branch keeps only orders from the current month of the current year.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='TIRAS' AND CODCOLIGADA=" + Session["codcoligada"].ToString() + " AND MONTH(DTHRINICIALORIGINAL)=MONTH(GETDATE()) AND YEAR(DTHRINICIALORIGINAL)=YEAR(GETDATE()) ORDER BY DTHRINICIALORIGINAL DESC ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);
            }
            else if (Request.Form["input_serrada"].Length > 1)
            {
                // Removing the old codordem parameter before adding it keeps repeated searches
                // from creating a duplicate.
                if (dsCarga.SelectParameters["codordem"] != null)
                {
                    dsCarga.SelectParameters.Remove(dsCarga.SelectParameters["codordem"]);
                }
                dsCarga.SelectParameters.Add("codordem", Request.Form["input_serrada"]);

                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS = 0 THEN 'Criada'
                                              WHEN STATUS = 2 THEN 'Liberada'
                                              WHEN STATUS = 3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='TIRAS' AND CODORDEM=@codordem AND ORIGEM='ZALTATOR'  ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);

            }
            else if (Request.Form["dtinicial"].Length > 1 && Request.Form["dtfinal"].Length > 1)
            {

                // Both dates are parsed with the server culture and written as yyyyMMdd, which SQL
                // Server reads the same way under any language setting. The end bound adds
                // 23:59:00, so orders up to that minute of the final day are included.
                dsCarga.SelectCommand = @"SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' 
                                              WHEN STATUS=0 THEN 'Criada'
                                              WHEN STATUS=2 THEN 'Liberada'
                                              WHEN STATUS=3 THEN 'Apontamento'
                        END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT FROM KORDEM(NOLOCK)
WHERE FINALIDADE='TIRAS' AND  DTHRINICIALORIGINAL>='" + Convert.ToDateTime(Request.Form["dtinicial"]).ToString("yyyyMMdd") + "' AND DTHRINICIALORIGINAL <='" + Convert.ToDateTime(Request.Form["dtfinal"]).ToString("yyyyMMdd") + " 23:59:00'  AND ORIGEM='ZALTATOR' ";
                dsCarga.DataBind();
                GridView1.DataBind();
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
                UpdatePanel2.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);
            }

        }


        protected void excluiserrada(object sender, EventArgs e)
        {
            Button thisButton = (Button)sender;
            // The CommandArgument carries the code of the order to delete.
            string temp = thisButton.CommandArgument;
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();


            // All deletes share one transaction, and cmd keeps its two parameters and the
            // transaction while only its text changes below.
            SqlTransaction tr = conn.BeginTransaction();
            try
            {
            SqlCommand cmd = new SqlCommand("DELETE FROM KITEMORDEMCOMPL WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            cmd.Parameters.AddWithValue("@codordem", temp ?? "");
            cmd.Parameters.AddWithValue("@codcoligada", Convert.ToString(Session["codcoligada"]));
            cmd.ExecuteNonQuery();

            // TLOTEPRDCOMPL and TLOTEPRD rows are found through ZLOTEPRDCOMPL, so both deletes
            // must run before ZLOTEPRDCOMPL is cleared. Lots with an IDMOV stay, and so do their
            // ZLOTEPRDCOMPL rows.
            cmd.CommandText = "DELETE FROM TLOTEPRDCOMPL WHERE CODCOLIGADA=@codcoligada AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL)";
            cmd.ExecuteNonQuery();


            cmd.CommandText = "DELETE FROM TLOTEPRD WHERE CODCOLIGADA=@codcoligada AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL)";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM ZLOTEPRDCOMPL WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL ";
            cmd.ExecuteNonQuery();

            // The order's items, allocations, activities and stops go next, and the KORDEM header
            // is removed last.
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

            cmd.CommandText = "DELETE FROM KORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada";
            cmd.ExecuteNonQuery();

            tr.Commit();
            conn.Close();
            }
            catch
            {
                // a failing delete takes back the ones before it
                tr.Rollback();
                conn.Close();
                throw;
            }

            // The redirect stays outside the try, because the thread abort raised by Redirect
            // would otherwise reach the catch and attempt a rollback of the committed transaction.
            Response.Redirect(Request.Url.ToString());

        }
    }
}
