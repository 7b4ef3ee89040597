/*
 * Detail page for one loading movement that shows its data through dsCargaDetalhe and manages the
 * photos attached to it. Page_Load copies idmov, order and sub from the query string into fields
 * that the other handlers reuse. It then reads photo file names from zSDIMGCARGA and adds a
 * thumbnail and a delete button to imgcarga for each file. Because these buttons are rebuilt in
 * Page_Load on every request, their Click wiring exists again on postback, which lets delimage
 * run. delimage checks a permission, deletes the photo row, logs the deletion and reloads the
 * page. UploadButton_Click saves each posted file under a new GUID name, inserts a row for it and
 * reloads as well.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Sofint.Lib;
using Zaltator.classes;

namespace Zaltator
{
    public partial class cargamedet : System.Web.UI.Page
    {
        #region Declaracoes

        /// <summary>
        /// Copied from the query string in Page_Load. The delete, upload and item handlers read it
        /// to target the same movement and rebuild the page URL.
        /// </summary>
        private string idmov = string.Empty;
        private string pedido = string.Empty;
        private string globalfile = string.Empty;
        private string sub = string.Empty;

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Each of the three query values must be present; a missing one makes ToString throw
            // before anything renders.
            idmov = Request.QueryString["idmov"].ToString();
            pedido = Request.QueryString["order"].ToString();
            sub = Request.QueryString["sub"].ToString();

            dsCargaDetalhe.ConnectionString=ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;

            this.Page.Title = "ZaltaTor - Carregamento - Pedido "+HttpUtility.HtmlEncode(pedido);

            lbl.Text = HttpUtility.HtmlEncode(pedido+"/"+sub);


            SqlConnection c = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // The first half returns photos attached to an origin movement of this idmov in
            // TMOVRELAC whose photo day equals the day the relation was created, since both sides
            // are truncated to midnight. The second half returns photos attached directly. UNION
            // ALL keeps duplicates, so a file found both ways shows twice.
            string _getimg = "SELECT arquivo\r\n                                FROM zSDIMGCARGA A(NOLOCK)\r\n                                     JOIN TMOVRELAC B(NOLOCK) ON A.IDMOV = B.IDMOVORIGEM AND A.CODCOLIGADA = B.CODCOLORIGEM\r\n                                WHERE  IDMOVDESTINO=@IDMOV\r\n                                       AND dateadd(day, datediff(day, 0, datahora), 0) =  dateadd(day, datediff(day, 0, RECCREATEDON), 0)\r\n UNION ALL \r\nSELECT arquivo\r\n                                FROM zSDIMGCARGA A(NOLOCK)\r\n                                 WHERE  IDMOV=@IDMOV";
            SqlCommand sql = new SqlCommand(_getimg, c);
            sql.Parameters.AddWithValue("@IDMOV", idmov);
            DataTable _rimg = new DataTable();
            c.Open();

            SqlDataAdapter da = new SqlDataAdapter(sql);
            // Fill loads all rows into _rimg while the connection is open; with no rows, no
            // controls are added.
            da.Fill(_rimg);
            c.Close();
            da.Dispose();

            foreach (DataRow r in _rimg.Rows)
            {
                System.Web.UI.WebControls.ImageButton ic = new ImageButton();
                ic.Width = 150;
                ic.Height = 150;
                ic.BorderWidth = 1;
                ic.CssClass = "img-thumbnail";
                // The relative folder ../smartgram/fotocargame is where UploadButton_Click writes,
                // because it swaps zaltator for smartgram in the base directory.
                ic.ImageUrl = "../smartgram/fotocargame/" + r["ARQUIVO"].ToString();
                
                // Returning false keeps the click on the browser side: it opens the full image and
                // never posts back.
                ic.OnClientClick = "window.open('../smartgram/fotocargame/" + HttpUtility.JavaScriptStringEncode(r["ARQUIVO"].ToString()) + "','');return false;";

                imgcarga.Controls.Add(ic);

                System.Web.UI.WebControls.Button b = new Button();
                // Cancelling the confirm returns false, so no postback reaches delimage.
                b.OnClientClick = "if(!confirm('Confirma excluir esta imagem ?')){return false;}";
                b.Width = 20;
                b.Height = 20;
                b.Click +=new EventHandler(delimage);
                // The file name travels in CommandArgument so delimage knows which photo to
                // remove.
                b.CommandArgument = r["ARQUIVO"].ToString();
                b.ToolTip = "Excluir esta imagem.";
                b.CssClass = "btn btn-danger btn-sm btndel";
                
                imgcarga.Controls.Add(b);
            }
        }

        public void delimage(object sender, EventArgs e)
        {
            //security
            Security sec=new Security();
            // A user without the delfotocarga resource gets an alert, and nothing is deleted or
            // logged.
            if (!sec.CheckRecurso("delfotocarga", Session["user"].ToString()))
            {
                ClientScript.RegisterStartupScript(this.Page.GetType(), "", "alert('Usuário não possui permissão para excluir imagens do Carregamento !')", true);
                return;
            }

            string _file = (sender as System.Web.UI.WebControls.Button).CommandArgument;
            SqlConnection cn = new SqlConnection();
            cn.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
            cn.Open();
            // The delete matches the file name and session codcoligada, on rows attached either
            // directly to idmov or to one of its origin movements in the same codcoligada. This is
            // the same pair of links the listing query follows.
            SqlCommand _sql = new SqlCommand("DELETE FROM ZSDIMGCARGA WHERE ARQUIVO=@ARQUIVO AND CODCOLIGADA=@COLIGADA AND (IDMOV=@IDMOV OR IDMOV IN (SELECT IDMOVORIGEM FROM TMOVRELAC(NOLOCK) WHERE IDMOVDESTINO=@IDMOV AND CODCOLORIGEM=@COLIGADA))", cn);
            _sql.Parameters.AddWithValue("@ARQUIVO", _file);
            _sql.Parameters.AddWithValue("@COLIGADA", Convert.ToString(Session["codcoligada"]));
            _sql.Parameters.AddWithValue("@IDMOV", idmov);
            _sql.ExecuteNonQuery();
            _sql.Dispose();


            // The insert has no column list, so the values go in by position: file, origin text,
            // user, then the current time.
            SqlCommand _log = new SqlCommand("INSERT INTO ZLOGIMGDEL VALUES (@ARQUIVO,@ORIGEM,@USUARIO,GETDATE())", cn);
            _log.Parameters.AddWithValue("@ARQUIVO", _file);
            _log.Parameters.AddWithValue("@ORIGEM", "Carregamento IdMov " + idmov);
            _log.Parameters.AddWithValue("@USUARIO", Session["user"].ToString());
            _log.ExecuteNonQuery();
            _log.Dispose();

            cn.Close();
            // Reloading with a GET rebuilds the thumbnail list without the deleted photo.
            Response.Redirect("cargamedet.aspx?sub="+sub+"&order=" + pedido + "&idmov=" + idmov);
        }


        protected void dsCargaDetalhe_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // idmov was set in Page_Load, which runs before the data source selects.
            e.Command.Parameters[0].Value = idmov;
        }

        protected void btnItens_Click(object sender, EventArgs e)
        {
            // idmov and coligada are URL-encoded and then JavaScript-encoded before going into
            // window.open. The fixed window name 'Graph' makes repeated clicks reuse one popup.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "", "window.open('itmcargame.aspx?idmov=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(idmov)) + "&coligada="+HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Request.QueryString["coligada"]))+"','Graph', 'left=250,top=100,width=830,height=500');", true);
        }

        #region eventos

        protected void UploadButton_Click(object sender, EventArgs e)
        {

            // Without a file nothing happens and the page stays as it is.
            if (FileUpload1.HasFile)
            {
                SqlConnection cn = new SqlConnection();
                cn.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
                cn.Open();
                // Request.Files holds one entry per selected file under the same key. Filtering by
                // FileUpload1.UniqueID saves every file picked in that control, not only the
                // first.
                foreach (System.Web.HttpPostedFile postedFile in Enumerable.Range(0, Request.Files.Count).Where(i => Request.Files.AllKeys[i] == FileUpload1.UniqueID).Select(i => Request.Files[i]))
                {
                    Guid _name = System.Guid.NewGuid();
                    // The base directory is lower-cased and zaltator becomes smartgram. For
                    // example, c:\web\zaltator\ turns into
                    // c:\web\smartgram\fotocargame\<guid>.jpg. Every upload gets a .jpg extension
                    // whatever its type.
                    string nome = AppDomain.CurrentDomain.BaseDirectory.ToLower().Replace("zaltator", "smartgram") + @"fotocargame\" + _name + ".jpg";
                    postedFile.SaveAs(nome);

                    // Values go in by column position: a constant '1', the movement, the user, the
                    // current time and the stored file name. One connection serves every file in
                    // the loop.
                    SqlCommand _sql = new SqlCommand("INSERT INTO ZSDIMGCARGA VALUES ('1',@IDMOV,@USUARIO,getdate(),@ARQUIVO)", cn);
                    _sql.Parameters.AddWithValue("@IDMOV", idmov);
                    _sql.Parameters.AddWithValue("@USUARIO", Session["user"].ToString());
                    _sql.Parameters.AddWithValue("@ARQUIVO", _name + ".jpg");
                    _sql.ExecuteNonQuery();
                    _sql.Dispose();
                }

                cn.Close();

                // Redirecting after the upload reloads the page with the new thumbnails and keeps
                // a browser refresh from posting the files again.
                Response.Redirect("cargamedet.aspx?sub=" + sub + "&order=" + pedido + "&idmov=" + idmov);

            }
        }
        #endregion
    }
}
