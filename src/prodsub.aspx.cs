/*
 * Manages the substitute products of one component in a product structure. The structure, original
 * product, activity and quantity come from the query string, and the company and user from the
 * session. removeprod deletes one substitute and addproduto inserts one. Both reload the page on
 * success and show the database error in a toastr warning on failure.
 */
using Sofint.Lib;
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class prodsub : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void removeprod(object sender, EventArgs e)

        {

            // The clicked button's CommandArgument holds the substitute IDPRD; together with
            // coligada, ficha and id it picks the row to delete. A missing value becomes DBNull,
            // and an equality test with NULL matches no row.
            Button buttonthatwassent = (Button)sender;
            string id = buttonthatwassent.CommandArgument;
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand myCommand = new SqlCommand("DELETE FROM KCOMPSUBSTITUTO WHERE CODCOLIGADA=@codcoligada AND CODESTRUTURA=@ficha AND IDPRDORIGEM=@id AND IDPRD=@idprd", myConnection);
            myCommand.Parameters.AddWithValue("@codcoligada", Session["codcoligada"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@ficha", (object)Request.QueryString["ficha"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@id", (object)Request.QueryString["id"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@idprd", (object)id ?? DBNull.Value);
            myConnection.Open();
            try
            {
                myCommand.ExecuteNonQuery();
                myConnection.Close();
                // Redirecting to the current URL reloads the page so the grid shows the change.
                this.Page.Response.Redirect(this.Page.Request.Url.ToString(), true);
            }
            catch (Exception ex) { myConnection.Close(); string mensagem = ex.Message.ToString(); Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(mensagem.TrimEnd()) + "').css('width','600px')", true); }
        }

        protected void addproduto(object sender, EventArgs e)

        {

            // The new IDPRD comes from the posted idproduto field, IDAUTOINC from the idauto query
            // value, and RECCREATEDON from the database clock.
            Button buttonthatwassent = (Button)sender;
            string id = buttonthatwassent.CommandArgument;
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand myCommand = new SqlCommand("", myConnection);
            myCommand.CommandText = @"INSERT INTO KCOMPSUBSTITUTO(RECCREATEDON,RECCREATEDBY, USAGRADE,IDAUTOINC, CODCOLIGADA, CODFILIAL, CODESTRUTURA, IDPRD, IDPRDORIGEM, 
                                                     CODATIVIDADE, QTDUSADA) 
                       VALUES(GETDATE(),@user, 0,@idauto,@codcoligada, @codfilial, @ficha, @idproduto, @id ,@atv,@qtd)";
            myCommand.Parameters.AddWithValue("@user", Session["user"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@idauto", (object)Request.QueryString["idauto"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@codcoligada", Session["codcoligada"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@codfilial", Session["codfilial"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@ficha", (object)Request.QueryString["ficha"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@idproduto", (object)Request.Form["idproduto"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@id", (object)Request.QueryString["id"] ?? DBNull.Value);
            myCommand.Parameters.AddWithValue("@atv", (object)Request.QueryString["atv"] ?? DBNull.Value);
            // qtd is sent as text with its comma turned into a dot, so 1,5 becomes 1.5.
            myCommand.Parameters.AddWithValue("@qtd", Request.QueryString["qtd"].ToString().Replace(",", "."));
            myConnection.Open();
            try
            {
                myCommand.ExecuteNonQuery();
                // The command keeps its parameters, so the UPDATE reuses the same keys. It
                // multiplies QTDUSADA by 10000 on every row matching them, so an entered 1.5 is
                // stored as 15000.
                myCommand.CommandText = "UPDATE KCOMPSUBSTITUTO SET QTDUSADA=QTDUSADA*10000  WHERE CODCOLIGADA=@codcoligada AND CODESTRUTURA=@ficha AND IDPRDORIGEM=@id AND IDPRD=@idproduto";
                myCommand.ExecuteNonQuery();
                myConnection.Close();
                // On failure the catch closes the connection and shows the message with its line
                // breaks removed and JavaScript-encoded.
                this.Page.Response.Redirect(this.Page.Request.Url.ToString(), true);
            }
            catch (Exception ex) { myConnection.Close(); string mensagem = ex.Message.ToString(); Page.ClientScript.RegisterStartupScript(this.GetType(), "setvar", "toastr.warning('" + HttpUtility.JavaScriptStringEncode(mensagem.Replace("\n", "")) + "').css('width','600px')", true); }
        }
    }
}
