/*
 * Generates strip lots for one production order, taken from the order query string, and one
 * product chosen in DropDownList1. Page_Load stores the session's company code in globalcoligada,
 * which gerachapas uses for its deletes and inserts. Inside one transaction, gerachapas removes
 * earlier strips of that order and product that have no IDMOV and reads the planned items from
 * ZKITEMPA. It then inserts one TLOTEPRD, TLOTEPRDCOMPL and ZLOTEPRDCOMPL row per unit, numbering
 * each as the typed lot code plus a running counter, and any insert error rolls the whole batch
 * back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;



using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Zaltator.classes;
namespace Zaltator 
{
    public partial class stripgenerate : System.Web.UI.Page
    {
        string globalcoligada = "";
        protected void Page_Load(object sender, EventArgs e)
        {


            // Without a company code the page writes a plain message, and Response.End stops the
            // request before the session value is read.
            if (Session["codcoligada"] == null)
            {
                Response.Write("Sua sessão expirou. Efetue o login novamente.");
                Response.End();
            }
            globalcoligada = Session["codcoligada"].ToString();

            // Binding only when no header row exists yet guarantees that HeaderRow is there for
            // the thead assignment.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;

            this.Title = "OP " + HttpUtility.HtmlEncode(Request.QueryString["order"]) + " - Geração de Tiras";
        }
        protected void dsMovEstoque_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Parameters are set by position, so their order must match the ones declared for
            // dsMovEstoque: first the order, then the selected product.
            e.Command.Parameters[0].Value = Request.QueryString["order"];
            e.Command.Parameters[1].Value = DropDownList1.SelectedValue;
        }

       

        protected void gerachapas(object sender, EventArgs e)
        {
            // The lot code and the entry date are both required, and a missing one only shows a
            // toastr warning without writing anything.
            if (Lote.Text == "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('Informe o Código do Lote !')", true);
            }
            else if (dataentrada.Text == "")
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('Informe a Data de Entrada das Chapas Brutas !')", true);
            }
            else
            {
                DAO dao = new DAO();
                string user = Session["user"].ToString();
                string op = Request.QueryString["order"];
                SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                conn.Open();


                try
                {
                // A stock movement of this order with a negative quantity means the strips are
                // already in stock, and then nothing is deleted or regenerated.
                SqlCommand cmdcheck = new SqlCommand("select  TOP 1 '1'  from kmovestoque(nolock) where codordem =@codordem and QTDE < 0 AND codcoligada =@codcoligada", conn);
                cmdcheck.Parameters.AddWithValue("@codordem", op ?? "");
                cmdcheck.Parameters.AddWithValue("@codcoligada", Session["codcoligada"].ToString());
                String thereismov = (string)cmdcheck.ExecuteScalar();
                if (thereismov == "1")
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('As Tiras já estão no Estoque !')", true);
                }
                else
                {
                    // The deletes and every insert share this transaction, so a rerun for the same
                    // order and product replaces the previous strips completely or not at all.
                    SqlTransaction tr = conn.BeginTransaction();
                    // TLOTEPRD rows are found through ZLOTEPRDCOMPL, so this delete must run
                    // before the ZLOTEPRDCOMPL rows are removed by the next command. Lots that
                    // already have an IDMOV are kept.
                    SqlCommand cmd = new SqlCommand(@"DELETE FROM TLOTEPRD WHERE CODCOLIGADA=@codcoligada AND IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE IDMOV IS NULL AND  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada) AND IDPRD=@idprd", conn, tr);
                    cmd.Parameters.AddWithValue("@codcoligada", globalcoligada);
                    cmd.Parameters.AddWithValue("@codordem", op ?? "");
                    cmd.Parameters.AddWithValue("@idprd", DropDownList1.SelectedValue);
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DELETE FROM ZLOTEPRDCOMPL WHERE IDMOV IS NULL AND  CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDPRD=@idprd";
                    cmd.ExecuteNonQuery();



                    // Returns one row per planned item, with the area M2 rounded to three decimals
                    // plus the product's NOMEFANTASIA and ESPESSURA. For example, COMPRIMENTO 2.5
                    // and ALTURA 0.6 give M2 1.5.
                    SqlCommand cmd1 = new SqlCommand(@"SELECT *, ROUND(COMPRIMENTO * ALTURA,3) M2, 
                                (SELECT TOP 1 NOMEFANTASIA FROM TPRD(NOLOCK) WHERE IDPRD=ZKITEMPA.IDPRD AND CODCOLIGADA=ZKITEMPA.CODCOLIGADA) NOMEFANTASIA,
                                (SELECT TOP 1 ESPESSURA FROM TPRD(NOLOCK) WHERE IDPRD=ZKITEMPA.IDPRD AND CODCOLIGADA=ZKITEMPA.CODCOLIGADA) ESP
               FROM ZKITEMPA(NOLOCK) WHERE CODORDEM=@codordem AND CODCOLIGADA=@codcoligada AND IDPRD=@idprd", conn, tr);
                    cmd1.Parameters.AddWithValue("@codordem", Request.QueryString["order"] ?? "");
                    cmd1.Parameters.AddWithValue("@codcoligada", globalcoligada);
                    cmd1.Parameters.AddWithValue("@idprd", DropDownList1.SelectedValue);

                    SqlDataReader dr = cmd1.ExecuteReader();

                    DataTable dt = new DataTable();
                    // All rows are read into the DataTable first, so the loop below works from
                    // memory while the same connection runs the inserts.
                    dt.Load(dr);
                    // get the last counter number already created to avoid "unique" error
                    cmd1.CommandText = "SELECT COALESCE(MAX(IDAPONTAPRODUCAO)+1,1) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE NUMBLORIGEM=@numblorigem AND CODCOLIGADA=@codcoligada";
                    cmd1.Parameters.AddWithValue("@numblorigem", Lote.Text);
                    // COALESCE makes the counter start at 1 when the lot code has no rows yet, and
                    // a stored maximum of 4 makes the first new strip 5. The reused command keeps
                    // its earlier parameters, but the query only reads numblorigem and
                    // codcoligada.
                    int idcontador = Convert.ToInt32(cmd1.ExecuteScalar());

                    

                    // Each ZKITEMPA row yields QTDUND strips, and a row with QTDUND 0 yields none.
                    foreach (DataRow row in dt.Rows)
                    {
                        // generate rows qtd
                        for (int i = 1; i <= Convert.ToInt32(row["QTDUND"]); i++)
                        {
                            String idloteprd = dao.NewKey("IDLOTEPRD", globalcoligada, "T").ToString();
                            // The counter is padded to at least two digits: lot code B7 with
                            // counter 3 gives B7.03, and with counter 120 gives B7.120, because
                            // PadLeft never shortens.
                            String rglote = Lote.Text + "." + idcontador.ToString().PadLeft(2, '0');

                            var guid = System.Guid.NewGuid();

                            SqlCommand cmdtlote = new SqlCommand("INSERT INTO TLOTEPRD(CODCOLIGADA, IDLOTE, IDPRD, IDSTATUS, NUMLOTE, RECCREATEDBY, RECCREATEDON, CAMPOLIVRE1, RECMODIFIEDON, RECMODIFIEDBY, DATAFABRICACAO, DATAENTRADA) VALUES(@codcoligada,@idlote,@idprd,1,@numlote,@user,GETDATE(),@campolivre,GETDATE(),@user,GETDATE(),@dataentrada)", conn, tr);
                            cmdtlote.Parameters.AddWithValue("@codcoligada", globalcoligada);
                            cmdtlote.Parameters.AddWithValue("@idlote", idloteprd);
                            cmdtlote.Parameters.AddWithValue("@idprd", row["IDPRD"]);
                            cmdtlote.Parameters.AddWithValue("@numlote", rglote);
                            cmdtlote.Parameters.AddWithValue("@user", user);
                            cmdtlote.Parameters.AddWithValue("@campolivre", "ZaltaTor - Ordem[" + op + "]");
                            // The typed date is parsed with the server's current culture and sent
                            // as a yyyyMMdd string.
                            cmdtlote.Parameters.AddWithValue("@dataentrada", Convert.ToDateTime(dataentrada.Text).ToString("yyyyMMdd"));
                            SqlCommand cmdtlotecomp = new SqlCommand("INSERT INTO TLOTEPRDCOMPL(CODCOLIGADA, IDLOTE, RGPURO) VALUES(@codcoligada,@idlote,@rgpuro)", conn, tr);
                            cmdtlotecomp.Parameters.AddWithValue("@codcoligada", globalcoligada);
                            cmdtlotecomp.Parameters.AddWithValue("@idlote", idloteprd);
                            // RGPURO is the lot number without dots and dashes, so B7.03 becomes
                            // B703.
                            cmdtlotecomp.Parameters.AddWithValue("@rgpuro", rglote.Replace(".", "").Replace("-", ""));


                            try {
                                cmdtlote.ExecuteNonQuery();          
                                cmdtlotecomp.ExecuteNonQuery();
                            }
                            catch (Exception msge)
                            {
                                // Single quotes in the error text become double quotes, so the
                                // message cannot close the JavaScript string literal early.
                                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + msge.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                                // The rollback also undoes the deletes made at the start, so the
                                // previous strips remain.
                                tr.Rollback();
                                conn.Close();
                                return;
                            }

                            // Because cmdtlote is reused, the @codcoligada, @idlote, @idprd,
                            // @numlote and @user values added for TLOTEPRD carry over, and the
                            // ZLOTEPRDCOMPL row gets the same IDLOTE and RGLOTE. Gross and net
                            // measures receive the same values, with M2 as both quantities.
                            cmdtlote.CommandText = @"INSERT INTO ZLOTEPRDCOMPL (CODCLASSIFICACAO, NUMBLORIGEM, CODFRENTE, CODLOCALIZACAO, CODESTRUTURA, ULTIMOUSUARIO, GUID, IDAPONTAPRODUCAO,SEQUENCIALCHAPA, TIPOPRD, ULTIMAALTERACAO, CODORDEM, CODCOLIGADA, IDLOTE,IDLOTEORIGEM, IDPRD, RGLOTE, DESCRICAOLOTE, USERNAME,COMPRIMENTOBRUTO,ALTURABRUTA, QUANTIDADEBRUTA, ESPESSURABRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA,ESPESSURALIQUIDA, QUANTIDADELIQUIDA) VALUES(@codclassificacao,@numblorigem,NULL,@codlocalizacao,@codestrutura,@user,@guid,@idapontaproducao,@sequencialchapa, 2, GETDATE(),@codordem, @codcoligada ,@idlote,NULL,@idprd,@numlote,@descricaolote,@user,@comprimento,@altura,@m2,@esp,@comprimento,@altura,@esp,@m2)";
                            cmdtlote.Parameters.AddWithValue("@codclassificacao", codclassificacao.SelectedValue);
                            cmdtlote.Parameters.AddWithValue("@numblorigem", Lote.Text);
                            cmdtlote.Parameters.AddWithValue("@codlocalizacao", dpLocal.SelectedValue);
                            cmdtlote.Parameters.AddWithValue("@codestrutura", row["CODESTRUTURA"].ToString());
                            cmdtlote.Parameters.AddWithValue("@guid", guid.ToString());
                            cmdtlote.Parameters.AddWithValue("@idapontaproducao", idcontador);
                            // SEQUENCIALCHAPA restarts at 1 for every item row, while
                            // IDAPONTAPRODUCAO keeps counting across all rows.
                            cmdtlote.Parameters.AddWithValue("@sequencialchapa", i);
                            cmdtlote.Parameters.AddWithValue("@codordem", op ?? "");
                            cmdtlote.Parameters.AddWithValue("@descricaolote", row["NOMEFANTASIA"].ToString());
                            cmdtlote.Parameters.AddWithValue("@comprimento", row["COMPRIMENTO"]);
                            cmdtlote.Parameters.AddWithValue("@altura", row["ALTURA"]);
                            cmdtlote.Parameters.AddWithValue("@m2", row["M2"]);
                            cmdtlote.Parameters.AddWithValue("@esp", row["ESP"]);
                            try { cmdtlote.ExecuteNonQuery(); }
                            catch (Exception msge)
                            {
                                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + msge.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                                tr.Rollback();
                                conn.Close();
                                return;
                            }
                            // With two rows of QTDUND 2 and 3 and a start of 1, the strips get
                            // counters 1 to 5 and sequences 1, 2, 1, 2, 3.
                            idcontador++;
                        }

                    }
                    tr.Commit();
                    conn.Close();
                    // Redirecting to the same URL reloads the grid with the new strips and keeps a
                    // browser refresh from posting the generation again.
                    Response.Redirect(Request.Url.ToString());
                }
                }
                finally
                {
                    // also on a failure the steps above did not catch (a date that does not parse),
                    // closing rolls back what the transaction had done
                    conn.Close();
                }
            }
        }

        protected void dsBlocos_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // The first parameter of dsBlocos is the order number from the query string.
            e.Command.Parameters[0].Value = Request.QueryString["order"];
        }

        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinding for the newly chosen product recreates the header row, so its thead
            // section is set again.
            dsMovEstoque.DataBind();
            GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        protected void dsLocal_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // The first parameter of dsLocal is filled from the session's company code on each
            // select.
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }
    }
}
