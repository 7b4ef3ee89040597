/*
 * Finds beneficiation orders by code and deletes them. btnBusca_Click reads the posted
 * input_serrada field, queries KORDEM for that code with readable status labels, and refreshes the
 * grid inside UpdatePanel2. excluiserrada takes the order code from the clicked button's
 * CommandArgument. It removes that order's rows from the dependent tables and then KORDEM itself,
 * then reloads the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data.SqlClient;
using System.Configuration;



namespace Zaltator
{
    public partial class benefop : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }


        protected void btnBusca_Click(Object sender, EventArgs e)
        {
            Button bbusca = (Button)sender;
            string myarg = bbusca.CommandArgument;

            // Codes of one character or less are not searched: "7" does nothing, while "12" runs
            // the query. A request without the field throws here.
            if (Request.Form["input_serrada"].Length > 1)
            {
                // Statuses other than 0, 2, 3 and 5 get a null DSCSTATUS. STATUSNFT is 'Sim'
                // whenever IDMOVNFT is set.
                dsCarga.SelectCommand = "SELECT *,CASE WHEN STATUS=5 THEN 'Concluída' " +
                                              "WHEN STATUS = 0 THEN 'Criada' " +
                                              "WHEN STATUS = 2 THEN 'Liberada' " +
                                              "WHEN STATUS = 3 THEN 'Apontamento' " +
                        "END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' else 'Sim' end AS STATUSNFT " +
                    "FROM KORDEM(NOLOCK) WHERE FINALIDADE='BENEFICIAMENTO' AND CODORDEM=@serrada   ";
                dsCarga.SelectParameters.Clear();
                dsCarga.SelectParameters.Add(new Parameter("serrada", TypeCode.String, Request.Form["input_serrada"]));

                dsCarga.DataBind();
                GridView1.DataBind();
                // The DataTables script below needs the header inside a thead, so the section is
                // set again after the rebind.
                GridView1.HeaderRow.TableSection = TableRowSection.TableHeader; 

                // Sends the rebound grid back in the partial-postback response.
                UpdatePanel2.Update();
                // Runs after the partial update and turns the table into a DataTables grid with a
                // fixed header, 400px scrolling and no paging.
                ScriptManager.RegisterStartupScript(Page, GetType(), "t", "$('.table').DataTable({ fixedHeader: true,scrollY: 400,paginate: false, language: {'info':'Total de _END_ Registro(s)',  'emptyTable':'Nenhum registro para exibir.',}});", true);
            }
        }

        protected void excluiserrada(Object sender, EventArgs e)
        {
            Button bexcluir = (Button)sender;
            string myarg = bexcluir.CommandArgument;

            // The deletes run in one transaction, so a failure midway rolls them all back and
            // leaves the order whole.
            SqlConnection conn = new SqlConnection();
            conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlTransaction tr = conn.BeginTransaction();
            try
            {
            SqlCommand command = new SqlCommand("DELETE FROM KITEMORDEMCOMPL WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            // Lots still without an IDMOV are removed from TLOTEPRDCOMPL and TLOTEPRD before
            // ZLOTEPRDCOMPL. These subqueries find their IDLOTE values in ZLOTEPRDCOMPL, so
            // deleting that table first would leave them matching nothing.
            command = new SqlCommand("DELETE FROM TLOTEPRDCOMPL WHERE CODCOLIGADA=@codcoligada AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL)", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM TLOTEPRD WHERE CODCOLIGADA=@codcoligada AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL)", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM ZLOTEPRDCOMPL WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDMOV IS NULL ", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM KITEMORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM ZKITEMPA WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM ZKITEMMP WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM KMAOOBRAALOC WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM KATVORDEMMP WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM KEQPALOC WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            command = new SqlCommand("DELETE FROM KPARADAATV WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            // The order row goes last, after every table keyed by its code.
            command = new SqlCommand("DELETE FROM KORDEM WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada", conn, tr);
            AddOrderParameters(command, myarg);
            command.ExecuteNonQuery();
            tr.Commit();
            }
            catch (Exception)
            {
                // After rolling back and closing, the exception is rethrown, so the redirect below
                // is skipped.
                tr.Rollback();
                conn.Close();
                throw;
            }

            conn.Close();

            // Reloads the same URL so the page is rebuilt without the deleted order.
            Response.Redirect(Request.Url.ToString());


        }

        private void AddOrderParameters(SqlCommand command, string codordem)
        {
            // A null code becomes DBNull, so the deletes match no rows instead of failing on a
            // missing parameter value.
            command.Parameters.AddWithValue("@codordem", (object)codordem ?? DBNull.Value);
            // The session value is passed as stored, without ToString.
            command.Parameters.AddWithValue("@codcoligada", Session["codcoligada"] ?? DBNull.Value);
        }



    }
}
