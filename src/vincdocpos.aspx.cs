/*
 * Attaches documents to movements that are looked up by number. After the session check, the first
 * request copies the numeromov query value into the number box and calls gerark, which rebinds the
 * movement grid and the attachment grid. On a postback that carries a file, Page_Load saves it
 * under Documentos\<idmov>\ using the id from the first movement row. It then records the file in
 * ZANEXOS and redirects back with the same number. delefile removes an attachment row and
 * redirects in the same way.
 */
namespace Zaltator
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public partial class vincdocpos : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["autenticated"] == null)
            {
                // Response.Redirect with one argument ends the response, so the session reads
                // below run only when the autenticated value is set.
                Response.Redirect("~/login.aspx");
            }
            string usuario = Session["user"].ToString();
            string codcoligada = Session["codcoligada"].ToString();


            // An absent numeromov is null, which is not "", so it also passes this test and the
            // box is bound empty.
            if (!IsPostBack && Request.QueryString["numeromov"] != "")
            {

                numerobloco.Text = Request.QueryString["numeromov"];
                gerark(null, null);

            }


            // An upload is handled on any postback with a non-empty file while the movement grid,
            // restored from view state, has at least one row.
            if (File1.PostedFile != null && File1.PostedFile.ContentLength > 0 && GridView1.Rows.Count > 0)
            {

                // The first cell of the first row serves both as the movement id and as the folder
                // name.
                string idmov = GridView1.Rows[0].Cells[0].Text;

                // Turning backslashes into slashes lets GetFileName drop a client path, so
                // C:\docs\nota.pdf becomes nota.pdf.
                string filepath = Path.GetFileName(File1.PostedFile.FileName.Replace('\\', '/')).TrimEnd('.', ' '); // o Windows grava o nome sem pontos e espaços no fim
                // Extensions are lower-cased before the check against the fixed list, so FOTO.JPG
                // passes as .jpg, while a file with no extension is refused.
                if (Array.IndexOf(new[] { ".pdf", ".xml", ".txt", ".csv", ".doc", ".docx", ".xls", ".xlsx", ".jpg", ".jpeg", ".png", ".zip" }, Path.GetExtension(filepath).ToLower()) < 0)
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "tffddf", "toastr.info('Tipo de arquivo não permitido !').css('width','800px')", true);
                    return;
                }
                // A file with the same name for the same movement gets the same path, and SaveAs
                // overwrites the earlier file.
                string fullpath = AppDomain.CurrentDomain.BaseDirectory + "Documentos\\" + idmov + "\\" + filepath;
                string tabpath = AppDomain.CurrentDomain.BaseDirectory + "Documentos\\" + idmov + "\\";

                try
                {
               

                    if (!System.IO.Directory.Exists(tabpath))

                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(tabpath);
                        }

                        catch (Exception ex)
                        {

                            // When the directory cannot be created, the message is shown and the
                            // upload stops before anything is saved or recorded.
                            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "tffddf", "toastr.info('" + ex.Message.TrimEnd() + "').css('width','800px')", true);
                            return;

                        }

                    }


                    File1.PostedFile.SaveAs(fullpath);

                    SqlConnection _conect = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    _conect.Open();

                    // DESCRICAO stores only the bare file name, which gerark later joins with the
                    // movement id to rebuild the link.
                    SqlCommand _cmda = new SqlCommand(

                                       "INSERT INTO  ZANEXOS (CODCOLIGADA, IDMOV, DESCRICAO, DATA, USUARIO)" +
                                       "VALUES (@codcoligada, @idmov, @descricao, getdate(), @usuario)", _conect);
                    _cmda.Parameters.AddWithValue("@codcoligada", codcoligada);
                    _cmda.Parameters.AddWithValue("@idmov", idmov);
                    _cmda.Parameters.AddWithValue("@descricao", filepath);
                    _cmda.Parameters.AddWithValue("@usuario", usuario);

                    int _resulta = _cmda.ExecuteNonQuery();
                    _conect.Close();

                    // Redirecting turns the upload post into a fresh GET for the same number, so
                    // reloading the page does not send the file again.
                    Response.Redirect("vincdocpos.aspx?numeromov=" + numerobloco.Text);

                }
                catch (Exception) { }

            }



        }

        /// <summary>
        /// numerobloco must already hold the number, because both data sources read it as their
        /// numeromov parameter. Each grid is bound before its update panel is refreshed.
        /// </summary>
        protected void gerark(object sender, EventArgs e)
        {



            dsPosEmbarque.SelectCommand = "SELECT  * FROM VWZALTATOR103 WHERE NUMEROMOV=@numeromov";
            DefineParametro(dsPosEmbarque, "numeromov", numerobloco.Text);
            
            GridView1.DataBind();
            UpdatePanel1.Update();

            dsFiles.SelectCommand = @"SELECT 'Documentos/'+cast(idmov as varchar)+'/'+DESCRICAO COMPLETO,IDAUTOINC, DESCRICAO ARQUIVO, DATA, USUARIO FROM ZANEXOS(NOLOCK)   WHERE CODCOLIGADA=" + Session["codcoligada"].ToString() + "  AND IDMOV IN (SELECT IDMOV FROM VWZALTATOR103 WHERE  NUMEROMOV=@numeromov)";
            DefineParametro(dsFiles, "numeromov", numerobloco.Text);
            GridView2.DataBind();
            UpdatePanel2.Update();

        }

        /// <summary>
        /// Creates the parameter once and afterwards only changes its value. Because
        /// ConvertEmptyStringToNull is false, an empty number is sent as '' rather than null.
        /// </summary>
        private static void DefineParametro(SqlDataSource ds, string nome, string valor)
        {
            Parameter parametro = ds.SelectParameters[nome];
            if (parametro == null)
            {
                parametro = new Parameter(nome) { ConvertEmptyStringToNull = false };
                ds.SelectParameters.Add(parametro);
            }
            parametro.DefaultValue = valor;
        }


        protected void delefile(object sender, EventArgs e)
        {

            Button eb = (Button)sender;
            string idautoinc = eb.CommandArgument;



            SqlConnection _conect = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            _conect.Open();

            // Only the ZANEXOS row is deleted, limited to the session's company and to the
            // IDAUTOINC taken from the button's CommandArgument. The stored file stays in its
            // folder.
            SqlCommand _cmda = new SqlCommand(

                               "DELETE FROM  ZANEXOS WHERE CODCOLIGADA=" + Session["codcoligada"].ToString() + " AND IDAUTOINC=@idautoinc", _conect);
            _cmda.Parameters.AddWithValue("@idautoinc", idautoinc);

            int _resulta = _cmda.ExecuteNonQuery();
            _conect.Close();

            Response.Redirect("vincdocpos.aspx?numeromov=" + numerobloco.Text);


        }

        protected void vinculo()
        {

         
            int idmov = 0;




            SqlConnection _conect = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            SqlCommand _cmda = new SqlCommand("SELECT ARQUIVO FROM ZANEXO(NOLOCK) WHERE idmov=" + idmov, _conect);

            DataTable dt = new DataTable();

            _conect.Open();
            SqlDataAdapter adp = new SqlDataAdapter(_cmda);
            adp.Fill(dt);
           
            _conect.Close();
            adp.Dispose();

            foreach (DataRow dr in dt.Rows)
            {
                ImageButton ib = new ImageButton();
                ib.Width = 200;
                ib.Height = 200;
                ib.BorderWidth = 1;

                ib.CssClass = "img-thumbnail";
                ib.ImageUrl = "documentos/" + dr["ARQUIVO"].ToString();
                // Both the thumbnail and its click use documentos/<ARQUIVO>, and returning false
                // keeps the click from posting back.
                ib.OnClientClick = "window.open('documentos/" + dr["ARQUIVO"].ToString() + "','');return false;";
               
                docarea.Controls.Add(ib);
           

            }



        }

        protected void dsPosEmbarque_DataBinding(object sender, EventArgs e)
        {

        }
    }
}
