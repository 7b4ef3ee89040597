/*
 * Signs users in: the button checks the active user's stored password, reads the user's last
 * coligada and that coligada's lowest CODFILIAL, marks the session authenticated and passes both
 * to Default.aspx in the query string.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using Zaltator.classes;

namespace Zaltator
{
    public partial class login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // abrir o login (link Sair) encerra a sessão
            if (!IsPostBack)
            {
                Session.Abandon();
                // A past expiry makes the browser drop its autenticated cookie.
                Response.Cookies.Add(new HttpCookie("autenticated") { Expires = DateTime.Now.AddDays(-1) });
            }
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            SqlConnection objConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand objCommand = new SqlCommand("SELECT SENHA FROM GUSUARIO(NOLOCK) WHERE CODUSUARIO=@CODUSUARIO AND STATUS=1", objConnection);
            objCommand.Parameters.AddWithValue("@CODUSUARIO", usuario.Text);
            objConnection.Open();
            object senhaguardada = objCommand.ExecuteScalar();

            SRMSCriptografia enc = new SRMSCriptografia();
            // Unknown, inactive and wrong-password users all get the same message, and the session
            // is left unauthenticated.
            if (senhaguardada == null || !enc.CheckPassword(senhaguardada.ToString(), senha.Text))
            {
                objConnection.Close();
                lblmsg.Text = "Usuário ou senha inválidos.";
                return;
            }

            // The command keeps @CODUSUARIO; ULTIMACOLIGADA is the value Default.aspx saves on
            // each switch, so the user returns to the last coligada used.
            objCommand.CommandText = "SELECT ULTIMACOLIGADA FROM GUSUARIO(NOLOCK) WHERE CODUSUARIO=@CODUSUARIO";
            string codcoligada = objCommand.ExecuteScalar().ToString();
            objCommand.CommandText = "SELECT TOP 1 CODFILIAL FROM GFILIAL(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODFILIAL";
            // ORDER BY makes TOP 1 the lowest filial code.
            objCommand.Parameters.AddWithValue("@CODCOLIGADA", codcoligada);
            string codfilial = objCommand.ExecuteScalar().ToString();
            objConnection.Close();

            Session["autenticated"] = "true";
            Session["user"] = usuario.Text;
            Session["authp"] = senha.Text;
            Response.Cookies.Add(new HttpCookie("autenticated", "true"));
            // Default.aspx grava a coligada e a filial na sessão
            Response.Redirect("Default.aspx?colig=" + codcoligada + "&codfilial=" + codfilial);
        }
    }
}
