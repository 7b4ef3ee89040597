/*
 * Shows one lot's details from the idlote and coligada query values, with the block value as label
 * and title. It also shows the defect photo kept in a folder under Imagens named by the guid
 * value. A button opens the lot's movement list in a popup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI.WebControls;


namespace Zaltator
{
    public partial class parecertec : Page
    {
        string idlote = "";
        string guid = "";

        protected void Page_Load(object sender, EventArgs e)
        {

            idlote = Request.QueryString["idlote"].ToString();
            // GetFileName and Trim keep only the last segment without outer dots, so 'x/../abc.'
            // gives 'abc'.
            guid = System.IO.Path.GetFileName(Request.QueryString["guid"].ToString()).Trim('.'); // só o nome da pasta, dentro de Imagens
            dsBlockDetail.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;                                    
            string n = Request.QueryString["block"].ToString();
            lbl.Text = HttpUtility.HtmlEncode(n);
            
            Page.Title = "ZaltaTor - Parecer Técnico - Bloco " + n;

            // When no folder exists for this guid, the page shows no image.
            if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\")) return;

            // Only a file named defeito.jpg matches, so at most one image is added.
            string[] dirs = System.IO.Directory.GetFiles( AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "defeito.jpg");
            foreach (string dir in dirs)
            {

                ImageButton img = new ImageButton();
                img.Width =  600;  img.Height = 600; img.BorderWidth = 1;  img.CssClass = "img-thumbnail";

                // The physical folder prefix is replaced by the relative Imagens/guid/ path. A
                // click opens that URL in a window named Bloco instead of posting back.
                img.ImageUrl = dir.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/");
                img.OnClientClick = "window.open('" + HttpUtility.JavaScriptStringEncode(dir.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/")) + "','Bloco');return false;";

                divimgcarac.Controls.Add(img);
            }
            
            
        }


        protected void btnback_Click(object sender, EventArgs e)
        {
        }

        protected void dsBlockDetail_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = idlote;
            // Positional parameters: lot first, then the coligada query value.
            e.Command.Parameters[1].Value = Request.QueryString["coligada"];
        }

        protected void btnmovimento_Click(object sender, EventArgs e)
        {

            // Each value is URL-encoded and then escaped for a JavaScript string, so it stays
            // inside both the query and the quoted script; a missing coligada becomes empty.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "", "window.open('lismovblock.aspx?idlote=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(idlote)) + "&coligada=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Request.QueryString["coligada"] ?? string.Empty)) + "','Graph', 'left=250,top=100,width=830,height=500');", true);

        }
    }
}
