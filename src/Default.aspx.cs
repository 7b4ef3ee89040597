/*
 * Keeps the home page for signed-in sessions. When the query string carries colig and codfilial,
 * it makes them the session's coligada and filial. It also saves the coligada as the user's
 * ULTIMACOLIGADA and caches the first stock local of type 'A' of that coligada.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


public partial class _Default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["autenticated"] == null)
        {
            // Redirect with one argument ends the response, so a request with no authenticated
            // session never reaches the query-string step.
            Response.Redirect("~/login.aspx");
        }
        if (Request.QueryString["colig"] != null && Request.QueryString["codfilial"] != null)
        {
            Session["codcoligada"] = Request.QueryString["colig"];
            Session["codfilial"] = Request.QueryString["codfilial"];

            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            SqlCommand objCommand2 = new SqlCommand(@"UPDATE GUSUARIO SET ULTIMACOLIGADA=@codcoligada WHERE CODUSUARIO=@codusuario ", objConnection);
            objCommand2.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());
            objCommand2.Parameters.AddWithValue("@codusuario", Session["user"] ?? "");

            objConnection.Open();

            objCommand2.ExecuteNonQuery();

            // The command keeps both parameters, so this query reuses the coligada just saved.
            objCommand2.CommandText = @"SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND TIPOLOCAL='A' ";

            // ExecuteScalar gives null when the coligada has no local of type 'A', so the session
            // key then holds null.
            Session["codlocindustria"] = objCommand2.ExecuteScalar();

            objConnection.Close();
        }
        
    }
}
