/*
 * Shows one block lot's detail and manages its photo gallery on disk. On every request, Page_Load
 * reads idlote, guid and block from the query string and sets dsBlockDetail's connection. It then
 * rebuilds the gallery from the files in Imagens/<guid> under the application directory, adding a
 * thumbnail and a delete button for each image. Because those buttons are created in code, they
 * must exist again on each postback for their Click handler to fire. delimage removes a file and
 * logs it, and UploadButton_Click saves new images into the same folder; both redirect back here
 * with the same query string so the gallery is listed afresh.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Data.SqlClient;
using Zaltator.classes;

namespace Zaltator
{
    public partial class invblockdet : System.Web.UI.Page
    {
        /// <summary>
        /// These three fields are filled in Page_Load and then read by the event handlers that run
        /// later in the same request, so every handler depends on Page_Load having run first.
        /// </summary>
        string idlote = "";
        string guid = "";
        string bloco = "";
        /// <summary>
        /// Compared against the lower-cased extension, so each entry must be lower-case and include
        /// the leading dot.
        /// </summary>
        static readonly string[] extpermitidas = { ".jpg", ".jpeg", ".png" }; // as fotos que a galeria mostra
        protected void Page_Load(object sender, EventArgs e)
        {
            // ToString() on a missing key throws, so idlote, guid and block are all required query
            // parameters.
            idlote = Request.QueryString["idlote"].ToString();
            // Example: 'a/b..' becomes 'b..' after GetFileName and then 'b' after trimming dots. A
            // value of '..' becomes empty and fails the check below, so no gallery is built.
            guid = Path.GetFileName(Request.QueryString["guid"].ToString()).Trim('.'); // só o nome da pasta, dentro de Imagens
            dsBlockDetail.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;

            bloco = Request.QueryString["block"].ToString();
            lbl.Text = HttpUtility.HtmlEncode(bloco);
            this.Page.Title = "ZaltaTor - Bloco " + bloco;

            // Empty text and the placeholder 'null' in three casings are all rejected; only
            // another value leads to a gallery.
            if ((guid != "" && guid != null && guid != "Null" && guid != "null") && guid != "NULL")
            {
                if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\"))
                {
                    // There is one pass per extension (.jpg, then .jpeg, then .png), each matched
                    // case-insensitively, so thumbnails are grouped in that order. A .jpeg name
                    // does not end with '.jpg', so no file appears twice. Files with any other
                    // extension are never listed.
                    string[] filePaths = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\").Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)).ToArray();
                    foreach (string filePath in filePaths)
                    {
                        ImageButton img = new ImageButton();
                        img.Width = 150;
                        img.Height = 150;
                        img.BorderWidth = 1;
                        img.CssClass = "img-thumbnail";

                        // Swaps the physical folder prefix for the relative Imagens/<guid>/ URL,
                        // leaving only the file name after it. If a returned path did not start
                        // with exactly that prefix string, the Replace would leave it unchanged.
                        img.ImageUrl = filePath.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/");

                        // Opens the image in a window named 'Bloco'. Returning false stops the
                        // ImageButton from posting back.
                        img.OnClientClick = "window.open('" + filePath.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/") + "','Bloco');return false;";
                        divimgcarac.Controls.Add(img);

                        Button del = new Button();
                        // If the confirm dialog is declined, the postback is cancelled; if
                        // accepted, the button posts back and delimage runs.
                        del.OnClientClick = "if(!confirm('Confirma excluir esta imagem ?')){return false;}";
                        del.Width = 20;
                        del.Height = 20;
                        // The handler fires only if this button is recreated at the same place in
                        // the control tree on the postback. Page_Load rebuilding the gallery
                        // before events are raised provides that.
                        del.Click += new EventHandler(delimage);
                        // delimage deletes exactly the full physical path carried here.
                        del.CommandArgument = filePath;
                        del.ToolTip = "Excluir esta imagem.";
                        del.CssClass = "btn btn-danger btn-sm btndel";
                        divimgcarac.Controls.Add(del);
                    }
                    // Same markup as the .jpg pass. Any change to the thumbnail or delete-button
                    // setup has to be repeated in all three loops.
                    string[] filePaths2 = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\").Where(f => f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)).ToArray();
                    foreach (string filePath in filePaths2)
                    {
                        ImageButton img = new ImageButton();
                        img.Width = 150;
                        img.Height = 150;
                        img.BorderWidth = 1;
                        img.CssClass = "img-thumbnail";

                        img.ImageUrl = filePath.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/");

                        img.OnClientClick = "window.open('" + filePath.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/") + "','Bloco');return false;";
                        divimgcarac.Controls.Add(img);

                        Button del = new Button();
                        del.OnClientClick = "if(!confirm('Confirma excluir esta imagem ?')){return false;}";
                        del.Width = 20;
                        del.Height = 20;
                        del.Click += new EventHandler(delimage);
                        del.CommandArgument = filePath;
                        del.ToolTip = "Excluir esta imagem.";
                        del.CssClass = "btn btn-danger btn-sm btndel";
                        divimgcarac.Controls.Add(del);
                    }
                    string[] filePaths3 = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\").Where(f => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase)).ToArray();
                    foreach (string filePath in filePaths3)
                    {
                        ImageButton img = new ImageButton();
                        img.Width = 150;
                        img.Height = 150;
                        img.BorderWidth = 1;
                        img.CssClass = "img-thumbnail";

                        img.ImageUrl = filePath.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/");

                        img.OnClientClick = "window.open('" + filePath.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\Imagens\\" + guid + "\\", "Imagens/" + guid + "/") + "','Bloco');return false;";
                        divimgcarac.Controls.Add(img);

                        Button del = new Button();
                        del.OnClientClick = "if(!confirm('Confirma excluir esta imagem ?')){return false;}";
                        del.Width = 20;
                        del.Height = 20;
                        del.Click += new EventHandler(delimage);
                        del.CommandArgument = filePath;
                        del.ToolTip = "Excluir esta imagem.";
                        del.CssClass = "btn btn-danger btn-sm btndel";
                        divimgcarac.Controls.Add(del);
                    }
                }
            }

        }

        /// <summary>
        /// Acts only when sec.CheckRecurso returns true for "delfotobloco" and the session user;
        /// otherwise it shows an alert and touches nothing. When allowed, it deletes the file at
        /// the button's path and writes a ZLOGIMGDEL row with that path, a 'Bloco … - Idlote …'
        /// description and the user. It then redirects, so the gallery is rebuilt without the
        /// removed image.
        /// </summary>
        protected void delimage(object sender, System.EventArgs e)
        {
            Security sec = new Security();
            // Session["user"] must be set, or ToString() throws before any check is made.
            if (!sec.CheckRecurso("delfotobloco", Session["user"].ToString()))
            {
                ClientScript.RegisterStartupScript(this.Page.GetType(), "", "alert('Usuário não possui permissão para excluir imagens dos Blocos !')", true);
            }
            else
            {
                string caminho = (sender as Button).CommandArgument;
                // The file is removed before the log row is written. If the insert throws, the
                // deletion stands and no redirect happens.
                File.Delete(caminho);

                SqlConnection DBConn = new SqlConnection();
                DBConn.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
                DBConn.Open();
                // The INSERT has no column list, so it depends on ZLOGIMGDEL having exactly these
                // four columns in this order.
                SqlCommand SQLCmd = new SqlCommand(@"INSERT INTO ZLOGIMGDEL VALUES (@caminho,@descricao,@usuario,GETDATE())", DBConn);
                SQLCmd.Parameters.AddWithValue("@caminho", caminho);
                SQLCmd.Parameters.AddWithValue("@descricao", "Bloco " + bloco + " - Idlote " + idlote);
                SQLCmd.Parameters.AddWithValue("@usuario", Session["user"].ToString());
                SQLCmd.ExecuteNonQuery();

                SQLCmd.Dispose();
                DBConn.Close();

                // Redirecting makes a fresh request whose Page_Load lists the folder again without
                // the deleted file. The coligada parameter is required here, since its ToString()
                // throws when it is absent.
                Response.Redirect("invblockdet.aspx?idlote=" + idlote + "&block=" + bloco + "&coligada=" + Request.QueryString["coligada"].ToString() + "&guid=" + guid);
            }
        }
        protected void btnback_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Parameters are filled by position: the first must be the lot id and the second the
        /// coligada. Reordering the parameters in the data source changes which value goes where.
        /// </summary>
        protected void dsBlockDetail_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = idlote;
            e.Command.Parameters[1].Value = Request.QueryString["coligada"];
        }

        protected void btnmovimento_Click(object sender, EventArgs e)
        {
            // Each value is URL-encoded for the query string and then JavaScript-string-encoded so
            // it fits inside the quoted window.open argument. A missing coligada becomes an empty
            // string.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "", "window.open('lismovblock.aspx?idlote=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(idlote)) + "&coligada=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Request.QueryString["coligada"] ?? string.Empty)) + "','Graph', 'left=250,top=100,width=830,height=500');", true);
        }

        /// <summary>
        /// Saves one file from the HtmlInputFile File1 into the Data folder of the application,
        /// keeping the client's file name, so a file of the same name there is replaced. Status
        /// messages are written straight into the response.
        /// </summary>
        protected void UploadImage(object sender, EventArgs e)
        {
            if ((File1.PostedFile != null) && (File1.PostedFile.ContentLength > 0))
            {
                string fn = System.IO.Path.GetFileName(File1.PostedFile.FileName);
                // Trailing dots and spaces are stripped before the extension is tested, so
                // 'photo.png. ' counts as .png. ToLower lets 'A.JPG' pass as .jpg.
                if (!extpermitidas.Contains(Path.GetExtension(fn.TrimEnd('.', ' ')).ToLower())) { Response.Write("Tipo de arquivo não permitido !"); return; }
                string SaveLocation = Server.MapPath("Data") + "\\" + fn;
                try
                {
                    File1.PostedFile.SaveAs(SaveLocation);
                    Response.Write("The file has been uploaded.");
                }
                catch (Exception ex)
                {
                    Response.Write("Error: " + ex.Message);
                }
            }
            else
            {
                Response.Write("Please select a file to upload.");
            }
        }

        /// <summary>
        /// Saves every file posted through FileUpload1 into Imagens/&lt;guid&gt;, creating the
        /// folder on first use, then redirects to reload the gallery. If a file has a disallowed
        /// extension, the loop stops with a warning toast. Files saved earlier in that loop stay on
        /// disk, and no redirect happens.
        /// </summary>
        protected void UploadButton_Click(object sender, EventArgs e)
        {
            string serverFolder = AppDomain.CurrentDomain.BaseDirectory + "Imagens\\" + guid + "\\";
            string savePath = AppDomain.CurrentDomain.BaseDirectory + "Imagens\\" + guid + "\\";

            // The same placeholder test as in Page_Load, inverted. Response.End stops the request
            // here, so nothing is saved.
            if (!(guid != "" && guid != null && guid != "Null" && guid != "null") || guid == "NULL")
            {
                Response.Write("Blocos sem o campo GUID preenchido, não podem ter fotos vinculadas !");
                Response.End();
            }
            else
            {
                string serverRoot = Request.PhysicalApplicationPath;

                if (FileUpload1.HasFile)
                {
                    // Several entries can share FileUpload1's UniqueID when multiple files are
                    // chosen, so files are picked by index and key. Example: with keys
                    // [FileUpload1's id, other, FileUpload1's id], the files at indexes 0 and 2
                    // are saved.
                    foreach (HttpPostedFile uploadedFile in Enumerable.Range(0, Request.Files.Count).Where(i => Request.Files.AllKeys[i] == FileUpload1.UniqueID).Select(i => Request.Files[i]))
                    {
                        if (!extpermitidas.Contains(Path.GetExtension(uploadedFile.FileName.TrimEnd('.', ' ')).ToLower())) { ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "tffddf", "toastr.warning('Tipo de arquivo não permitido, envie somente imagens !')", true); return; }
                        string serverFileName = AppDomain.CurrentDomain.BaseDirectory + "Imagens\\" + guid + "\\" + uploadedFile.FileName;
                        // The client name is reduced by GetFileName and then HTML-encoded, so
                        // 'a&b.jpg' is stored as 'a&amp;b.jpg'. An existing file with that name is
                        // overwritten.
                        string serverFilePath = AppDomain.CurrentDomain.BaseDirectory + "Imagens\\" + guid + "\\" + Server.HtmlEncode(Path.GetFileName(uploadedFile.FileName));
                        //Create Directory if it does not exist'
                        if (!Directory.Exists(savePath))
                        {
                            // If the folder cannot be created, the exception message is shown as
                            // an info toast and the handler ends.
                            try
                            {
                                Directory.CreateDirectory(savePath);

                            }
                            catch (Exception ee) { ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "tffddf", "toastr.info('" + ee.Message.TrimEnd() + "').css('width','800px')", true); return; }
                        }

                        uploadedFile.SaveAs(serverFilePath);
                      
                    }

                    // Reached only after every file has been saved. The request that follows
                    // rebuilds the gallery with the new images.
                    Response.Redirect("invblockdet.aspx?idlote=" + idlote + "&block=" + bloco + "&coligada=" + Request.QueryString["coligada"] + "&guid=" + guid);
                }
                else
                {
                }
            }
        }
    }
}
