/*
 * Sends sessions without the authenticated flag to the login page. Otherwise it renders the grid
 * with a thead header and hands three FAIXA settings for the session's company to client script as
 * faixa1, faixa2 and faixa3.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web.Security;
using Zaltator;
using Microsoft.SqlServer.Server;
using Zaltator.classes;
using System.Security.Cryptography;
using System.Web.Configuration;

namespace Zaltator
{
    public partial class pedonline : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
                        
            if (Session["autenticated"] == null)
            {
                // Redirect ends the response here, so nothing below runs without the session flag.
                Response.Redirect("~/login.aspx");
            }
            
            // Binding first ensures a header row exists before it is marked as thead.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

            SqlDataAdapter adapter = null;


            SqlConnection cone11 = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // COALESCE turns null settings into '0'. With several rows the last one wins; with
            // none, all three stay empty.
            SqlCommand cm11 = new SqlCommand("SELECT COALESCE(FAIXA1,'0') FAIXA1, COALESCE(FAIXA2,'0') FAIXA2, COALESCE(FAIXA3,'0') FAIXA3 FROM ZPARAMETROS(NOLOCK) where codcoligada=@CODCOLIGADA", cone11);
            cm11.Parameters.AddWithValue("@CODCOLIGADA", Session["codcoligada"]);
            cone11.Open();
            adapter = new SqlDataAdapter(cm11);
            DataTable dt11 = new DataTable();
            adapter.Fill(dt11);
            cone11.Close();
            
            string faixa1 = string.Empty;
            string faixa2 = string.Empty;
            string faixa3 = string.Empty;

            foreach (DataRow dr11 in dt11.Rows)
            {
                faixa1 = dr11["FAIXA1"].ToString();
                faixa2 = dr11["FAIXA2"].ToString();
                faixa3 = dr11["FAIXA3"].ToString();
            }

            // coloca as configurações da aplicação disponíveis no cliente

            System.Configuration.Configuration rootWE = WebConfigurationManager.OpenWebConfiguration("~");

            // The values are written into the script unquoted, as numbers.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "toastr_message", "var faixa1=" + faixa1 + "; var faixa2=" + faixa2 + "; var faixa3=" + faixa3, true);
            
        }

    }
}
