/*
 * Code-behind for a page that edits one structure record, chosen by the id query parameter, along
 * with its component and process lists. Page_Load checks page access for the session user and
 * prepares the three grids. The client saves the DUREZA field through the OnSubmit page method,
 * and row buttons post back to removecomponente or removeprocesso. Each removal deletes the row,
 * stamps KESTRUTURA as modified by the session user, writes an audit row through GeraLogFicha,
 * then rebinds its grid and refreshes its panel.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Web.Configuration;
using System.Data.SqlClient;
using Zaltator.classes;

namespace Zaltator
{
    public partial class fichaedit : System.Web.UI.Page
    {
        private string codestrutura = "";

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The id query parameter is required here; if it is absent, ToString on null throws
            // before the permission check runs.
            codestrutura =Request.QueryString["id"].ToString() ;
            Security security = new Security();
            if (security.CheckUserPage(Convert.ToString(Session["user"]).ToUpper()))
            {

            }
            else
            {
                // Without permission the response is replaced by a message naming the user, and
                // Response.End stops the request so nothing below runs.
                Response.Clear();
                Response.Write("[" + Convert.ToString(Session["user"]).ToUpper() + "] Usuário sem permissão para acessar este recurso !");
                Response.End();
            }

            //informar ao gridview que existe cabeçalho
            if (GridView3.HeaderRow == null) GridView3.DataBind();
            // HeaderRow is null until the grid is bound, so each grid is bound first; setting
            // TableSection makes the header render inside a thead element instead of as a body
            // row.
            GridView3.HeaderRow.TableSection = TableRowSection.TableHeader;
            if (GridView2.HeaderRow == null) GridView2.DataBind();
            GridView2.HeaderRow.TableSection = TableRowSection.TableHeader;
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        /// <summary>
        /// Page method callable from client script; EnableSession gives it the session user. It
        /// returns the string "true" on success, otherwise a permission message or the database
        /// error text, so callers must compare the reply. A null key or dureza is sent as DBNull.
        /// </summary>
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string OnSubmit(string key,string dureza)
        {
            string user = Convert.ToString(HttpContext.Current.Session["user"]).ToUpper();
            if (!new Security().CheckRecurso("fichaedit.aspx", user))
                return "[" + user + "] Usuário sem permissão para acessar este recurso !";
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmda = new SqlCommand("UPDATE KESTRUTURA SET DUREZA=@dureza WHERE CODESTRUTURA=@key", connection);
            cmda.Parameters.AddWithValue("@key", (object)key ?? DBNull.Value);
            cmda.Parameters.AddWithValue("@dureza", (object)dureza ?? DBNull.Value);

            // Open sits outside the try, so a connection failure propagates as an exception
            // instead of being returned as text.
            connection.Open();

            try
            {
                cmda.ExecuteNonQuery();
                connection.Close();

                return "true";

            }
            catch (Exception er)
            {
                connection.Close();
                return er.Message;
            }
        }
        /// <summary>
        /// Fills the first select parameter of the data source with the structure id from the query
        /// string on every select, so the data source must declare that key first.
        /// </summary>
        protected void dsMp_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["id"].ToString();
        }
  
        /// <summary>
        /// The clicked button's CommandArgument carries the IDAUTOINC of the component row, and the
        /// delete is limited to the session's codcoligada.
        /// </summary>
        protected void removecomponente(object sender, EventArgs e)
        {
            Button botao = (Button)sender;
            string comp = botao.CommandArgument;
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmda = new SqlCommand("DELETE FROM KCOMPONENTE WHERE IDAUTOINC=@idautoinc AND CODCOLIGADA=@codcoligada", connection);
            cmda.Parameters.AddWithValue("@idautoinc", (object)comp ?? DBNull.Value);
            cmda.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());

            connection.Open();

            try
            {
                cmda.ExecuteNonQuery();
                // The same command is reused: its text is replaced and only the missing parameters
                // are added, while @codcoligada from the delete is kept.
                cmda.CommandText = "UPDATE KESTRUTURA SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@user  WHERE CODESTRUTURA=@codestrutura AND CODCOLIGADA=@codcoligada";
                cmda.Parameters.AddWithValue("@user", Convert.ToString(Session["user"]));
                cmda.Parameters.AddWithValue("@codestrutura", Request.QueryString["id"] ?? "");
                cmda.ExecuteNonQuery();

                connection.Close();
                // Logged after closing, since GeraLogFicha opens its own connection; the removed
                // id goes in the previous-value column.
                GeraLogFicha("EXCLUSÃO DE INSUMO/MP", "IDPRD: " + comp,
        " ");

                dsMp.DataBind();
                GridView2.DataBind();
                panelgrid.DataBind();
                panelgrid.Update();

            }
            catch (Exception er)
            {
                connection.Close();
                string erro = er.Message;
                // JavaScriptStringEncode escapes the message so it can sit inside the script's
                // string literal.
                ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(erro.TrimEnd()) + "').css('width','600px')", true);

            }

        }

        //remove processo
        protected void removeprocesso(object sender, EventArgs e)
        {
            // Here CommandArgument carries the CODATIVIDADE of the process linked to this
            // structure.
            Button botao = (Button)sender;
            string code = botao.CommandArgument;
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmda = new SqlCommand("DELETE FROM KATVESTRUTURA WHERE CODESTRUTURA=@codestrutura  AND CODATIVIDADE=@codatividade AND CODCOLIGADA=@codcoligada", connection);
            cmda.Parameters.AddWithValue("@codestrutura", Request.QueryString["id"] ?? "");
            cmda.Parameters.AddWithValue("@codatividade", code ?? "");
            cmda.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());

            connection.Open();

            try
            {
                cmda.ExecuteNonQuery();
                // @codestrutura and @codcoligada were already added for the delete, so only @user
                // is added before the update.
                cmda.CommandText = "UPDATE KESTRUTURA SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@user  WHERE CODESTRUTURA=@codestrutura AND CODCOLIGADA=@codcoligada";
                cmda.Parameters.AddWithValue("@user", Convert.ToString(Session["user"]));
                cmda.ExecuteNonQuery();
                connection.Close();
                GeraLogFicha("EXCLUSÃO DE PROCESSO", "Código: " + code,
                     " ");
                dsAtv.DataBind();
                GridView3.DataBind();
                UpdatePanel1.DataBind();
                UpdatePanel1.Update();

            }
            catch (Exception er)
            {
                connection.Close();
                string erro = er.Message;
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(erro.Replace("\n", "")) + "').css('width','600px')", true);

            }
        }

        //gera log de alteração
        protected void GeraLogFicha(string campo, string valorant, string valoratual)
        {
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmda = new SqlCommand("", connection);

            connection.Open();

            try
            {
                cmda.CommandText = "INSERT INTO ZLOGFICHATEC (codcoligada,codestrutura, datahora, usuario, campo, valoranterior, valoratual)  VALUES(@codcoligada,@codestrutura, GETDATE(),@usuario,@campo,@valoranterior,@valoratual)";
                // Each call writes one audit row with the server time from GETDATE; null text
                // arguments become empty strings and a missing codcoligada becomes DBNull.
                cmda.Parameters.AddWithValue("@codcoligada", Session["codcoligada"] ?? DBNull.Value);
                cmda.Parameters.AddWithValue("@codestrutura", Request.QueryString["id"] ?? "");
                cmda.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));
                cmda.Parameters.AddWithValue("@campo", campo ?? "");
                cmda.Parameters.AddWithValue("@valoranterior", valorant ?? "");
                cmda.Parameters.AddWithValue("@valoratual", valoratual ?? "");
                cmda.ExecuteNonQuery();
                        connection.Close();
                       

            }
            catch (Exception er)
            {
                connection.Close();
                string erro = er.Message;
             // The key setvar matches the callers' warning key, and a script registered again with
             // the same type and key is ignored, so a request sends at most one such warning.
             ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(erro.Replace("\n", "")) + "').css('width','600px')", true);

            }
        }
    }
}
