/*
 * Edits or inserts one component of a ficha-técnica through FormView1, with the mode chosen by the
 * id query value: '-1' means insert, anything else means edit. FormView1_Init copies the edit
 * template into the insert template, and FormView1_DataBound shows btninsert or btnpost to match
 * the mode. On insert, dsComponente_Inserting sets the new key before the SQL runs, and
 * FormView1_ItemInserted then adds any missing KATVESTRUTURA rows. On update,
 * FormView1_ItemUpdating logs changed fields to ZLOGFICHATEC. Both completions set a localStorage
 * flag, reload the opener window and close this popup.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Zaltator.classes;

namespace Zaltator
{
    public partial class kcompedit : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the id query value, which dsComponente_Inserting replaces with the newly obtained
        /// key. dsComponente_Selecting passes this field as the third parameter.
        /// </summary>
        string idautoinc = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            idautoinc = Request.QueryString["id"];
            // Runs on every request, so the mode is reset from the query string on postbacks as
            // well.
            if (Request.QueryString["id"] == "-1") //mode insert
            {
                FormView1.ChangeMode(FormViewMode.Insert);
               Title = "Ficha-Técnica " + Request.QueryString["ficha"] + " - Novo Componente";
            }
            else
            {
                FormView1.ChangeMode(FormViewMode.Edit);
                Title = "Ficha-Técnica " + Request.QueryString["ficha"] + " - Editando Componente";
            }
        }

        /// <summary>
        /// Parameters are filled by position: ficha, then the session coligada, then the component
        /// id. Session["codcoligada"] must exist, or ToString() throws.
        /// </summary>
        protected void dsComponente_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Request.QueryString["ficha"];
            e.Command.Parameters[1].Value = Session["codcoligada"].ToString();
            e.Command.Parameters[2].Value = idautoinc;
        }

        protected void dsAtv_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }

        protected void dsComponente_Updating(object sender, SqlDataSourceCommandEventArgs e)
        {

        }
        protected void dsComponente_Updated(object sender, SqlDataSourceStatusEventArgs e)
        {
            // The script assumes this page was opened as a popup: it flags the opener through
            // localStorage, reloads the opener and closes this window.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "te", "localStorage.setItem('kestrutura.componente.in','1');window.opener.location.reload();window.close();", true);
        }



        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Passing false skips page validation before the update runs.
            FormView1.UpdateItem(false);
        }

        protected void dsComponente_Inserting(object sender, SqlDataSourceCommandEventArgs e)
        {
            DAO dao = new DAO();
            idautoinc = dao.NewKey("IDSEQKCOMPONENTE","0","K").ToString();

            e.Command.Parameters["@IDAUTOINC"].Value = idautoinc;

        }

        /// <summary>
        /// The edit branch checks both buttons for null before using them, while the insert branch
        /// requires both to exist. They come from the same markup, because FormView1_Init makes the
        /// insert view reuse the edit template.
        /// </summary>
        protected void FormView1_DataBound(object sender, EventArgs e)
        {
            if (FormView1.CurrentMode == FormViewMode.Edit)
            {
                Button btn = FormView1.FindControl("btninsert") as Button;
                Button btn2 = FormView1.FindControl("btnpost") as Button;
                if ((btn2 != null) && (btn != null))
                {
                    btn.Visible = false;
                    btn2.Visible = true;
                }
            }
            else if (FormView1.CurrentMode == FormViewMode.Insert)
            {
                Button btn = FormView1.FindControl("btninsert") as Button;
                Button btn2 = FormView1.FindControl("btnpost") as Button;

                btn.Visible = true;
                btn2.Visible = false;

            }

        }

        protected void FormView1_Init(object sender, EventArgs e)
        {

            // Done at Init, before either template is instantiated, so one piece of markup serves
            // both the edit and insert modes.
            FormView1.InsertItemTemplate = FormView1.EditItemTemplate;
        }

        /// <summary>
        /// Adds to KATVESTRUTURA one row per CODATIVIDADE that this ficha's components use but the
        /// structure does not list yet. MIN picks the coligada, filial and structure values within
        /// each group. Example: components with activities A, A and B, with A already present,
        /// insert a single row for B.
        /// </summary>
        protected void FormView1_ItemInserted(object sender, FormViewInsertedEventArgs e)
        {
           SqlConnection DBConn = new SqlConnection();
            DBConn.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
            DBConn.Open();
            SqlCommand SQLCmd = new SqlCommand(@"INSERT INTO KATVESTRUTURA (CODCOLIGADA, CODFILIAL, CODESTRUTURA, CODATIVIDADE, FAZPARTEMODELOBASE, PERMITEEXCLUSAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)      SELECT MIN(CODCOLIGADA) , MIN(CODFILIAL), MIN(CODESTRUTURA),CODATIVIDADE, 1,1,@usuario,GETDATE(),@usuario,GETDATE()                  FROM KCOMPONENTE(NOLOCK)  WHERE CODESTRUTURA=@ficha   AND CODCOLIGADA=@codcoligada  AND CODATIVIDADE NOT IN (SELECT CODATIVIDADE FROM KATVESTRUTURA(NOLOCK) WHERE CODESTRUTURA=KCOMPONENTE.CODESTRUTURA AND CODCOLIGADA=KCOMPONENTE.CODCOLIGADA)    group by codatividade      ", DBConn);
            SQLCmd.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));
            SQLCmd.Parameters.AddWithValue("@ficha", Convert.ToString(Request.QueryString["ficha"]));
            SQLCmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
            SQLCmd.ExecuteNonQuery();
            SQLCmd.Dispose();
            DBConn.Close();
            
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "te", "localStorage.setItem('kestrutura.componente.in','1');window.opener.location.reload();window.close();", true);
        }

        protected void FormView1_ItemCommand(object sender, FormViewCommandEventArgs e)
        {
            if (e.CommandName == "Cancel")
            {
                // Cancel only closes the popup; unlike the save paths, the opener is not reloaded.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "te", "window.close();", true);
            }
        }

        /// <summary>
        /// Runs before the update. It compares the old and new values of QTDUSADA, NOMEFANTASIA and
        /// CODATIVIDADE as strings and writes one ZLOGFICHATEC row per changed field, tagged with
        /// the IDPRODUTO. Because the comparison is textual, a change from '2' to '2.0' counts as a
        /// change. A single command object is reused, so Parameters.Clear() must run before each
        /// insert to avoid duplicate parameter names.
        /// </summary>
        protected void FormView1_ItemUpdating(object sender, FormViewUpdateEventArgs e)
        {
            SqlConnection sc = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmd = new SqlCommand("", sc);
            
            sc.Open();
            if (Convert.ToString(e.NewValues["QTDUSADA"]) != Convert.ToString(e.OldValues["QTDUSADA"]))
            {
                cmd.CommandText = "INSERT INTO ZLOGFICHATEC (codcoligada,codestrutura, datahora, usuario, campo, valoranterior, valoratual)  VALUES(@codcoligada,@ficha, GETDATE(),@usuario,@campo,@valoranterior,@valoratual)";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
                cmd.Parameters.AddWithValue("@ficha", Convert.ToString(Request.QueryString["ficha"]));
                cmd.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));
                cmd.Parameters.AddWithValue("@campo", "QUANTIDADE - IDPRD " + Convert.ToString(e.NewValues["IDPRODUTO"]));
                cmd.Parameters.AddWithValue("@valoranterior", Convert.ToString(e.OldValues["QTDUSADA"]));
                cmd.Parameters.AddWithValue("@valoratual", Convert.ToString(e.NewValues["QTDUSADA"]));

                cmd.ExecuteNonQuery();
            }

            if (Convert.ToString(e.NewValues["NOMEFANTASIA"]) != Convert.ToString(e.OldValues["NOMEFANTASIA"]))
            {
                cmd.CommandText = "INSERT INTO ZLOGFICHATEC (codcoligada,codestrutura, datahora, usuario, campo, valoranterior, valoratual)  VALUES(@codcoligada,@ficha, GETDATE(),@usuario,@campo,@valoranterior,@valoratual)";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
                cmd.Parameters.AddWithValue("@ficha", Convert.ToString(Request.QueryString["ficha"]));
                cmd.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));
                cmd.Parameters.AddWithValue("@campo", "PRODUTO - IDPRD " + Convert.ToString(e.NewValues["IDPRODUTO"]));
                cmd.Parameters.AddWithValue("@valoranterior", Convert.ToString(e.OldValues["NOMEFANTASIA"]));
                cmd.Parameters.AddWithValue("@valoratual", Convert.ToString(e.NewValues["NOMEFANTASIA"]));

                cmd.ExecuteNonQuery();
            }

            if (Convert.ToString(e.NewValues["CODATIVIDADE"]) != Convert.ToString(e.OldValues["CODATIVIDADE"]))
            {
                cmd.CommandText = "INSERT INTO ZLOGFICHATEC (codcoligada,codestrutura, datahora, usuario, campo, valoranterior, valoratual)  VALUES(@codcoligada,@ficha, GETDATE(),@usuario,@campo,@valoranterior,@valoratual)";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@codcoligada", Session["codcoligada"]);
                cmd.Parameters.AddWithValue("@ficha", Convert.ToString(Request.QueryString["ficha"]));
                cmd.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));
                cmd.Parameters.AddWithValue("@campo", "PROCESSO - IDPRD " + Convert.ToString(e.NewValues["IDPRODUTO"]));
                cmd.Parameters.AddWithValue("@valoranterior", Convert.ToString(e.OldValues["CODATIVIDADE"]));
                cmd.Parameters.AddWithValue("@valoratual", Convert.ToString(e.NewValues["CODATIVIDADE"]));

                cmd.ExecuteNonQuery();
            }
            sc.Close();

        }


    }
}
