/*
 * Creates stock lots for a chosen product in one database transaction: either a run of numbered
 * slab lots, or a single lot named after the block. Page_Load stores the session's company code in
 * a field before the button handler gerachapas runs, and gerachapas uses that field in every
 * query. For each lot, gerachapas writes three rows in order (TLOTEPRD, then TLOTEPRDCOMPL, then
 * ZLOTEPRDCOMPL), all keyed by the same IDLOTE. Any failing insert shows a toastr warning, rolls
 * back every row written so far and returns, so only a complete run reaches the commit.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Configuration;
using Zaltator.classes;

namespace Zaltator
{
    public partial class newlotes : System.Web.UI.Page
    {
        /// <summary>
        /// Refilled by Page_Load on every request, since each postback gets a new page instance;
        /// ASP.NET runs Page_Load before click handlers, so gerachapas sees the current session
        /// value.
        /// </summary>
        string globalcoligada = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            globalcoligada = Convert.ToString(Session["codcoligada"]);
            // HeaderRow exists only after a bind, so an unbound grid is bound first; without this
            // the next line would dereference null.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            // Renders the header row inside a thead element instead of as an ordinary body row.
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }
        /// <summary>
        /// Reads every input from the form controls at click time, so the fields must already be
        /// filled in; values go to SQL as entered, apart from the decimal comma swap, and a
        /// database error on any insert ends the whole run.
        /// </summary>
        protected void gerachapas(object sender, EventArgs e)
        {
            // True only for block products; it selects the single-lot branch below.
            bool unique=false;
            DAO d = new DAO();
            // A product counts as a block when its display text contains BLOCO in any letter case,
            // e.g. "Bloco Granito" matches.
            if (produto.SelectedItem.Text.ToUpper().IndexOf("BLOCO") >= 0)//se for bloco
            {
                // Writing 1 back into the text boxes also changes what the user sees after the
                // postback; the block branch builds its lot number from bloco.Text alone.
                sequenciallotes.Text = "1";
                qtdund.Text = "1";
                unique = true;
            }
            string user = Session["user"].ToString();
            // Sequence number of the first slab lot, raised by one after each lot that is written.
            int sequencial = Convert.ToInt32(sequenciallotes.Text);
            // Number of slab lots the loop creates; zero or less creates none, yet the run still
            // reaches the commit.
            int qtdunds = Convert.ToInt32(qtdund.Text);
            string produto1 = produto.SelectedValue;

            // The three pattern selections are read once and written unchanged into every lot's
            // TLOTEPRDCOMPL row.
            object padrao1v = padrao1.SelectedValue;
            object padrao2v = padrao2.SelectedValue;
            object padrao3v = padrao3.SelectedValue;

            string espessura = string.Empty;
            // Every command below is built on this connection together with the transaction opened
            // next; ADO.NET refuses to run a command on a connection with an open local
            // transaction unless that transaction is set on the command.
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            SqlTransaction tr = conn.BeginTransaction(); // os lotes entram todos ou nenhum
            // Thickness lookup for the selected product within the current company; it runs only
            // in the slab branch.
            SqlCommand cmd = new SqlCommand("SELECT ESPESSURA FROM TPRD(NOLOCK) WHERE IDPRD = @idprd AND CODCOLIGADA=@codcoligada",conn,tr);
            cmd.Parameters.AddWithValue("@idprd", produto1);
            cmd.Parameters.AddWithValue("@codcoligada", globalcoligada);


            if (!unique) //SE NAO FOR  UNIQUE EXECUTA ESSE BLOCO!! USADO PARA CRIAR LOTES QUE NAO SAO DE BLOCO
            {
                // Turns the thickness into text with a dot as the decimal separator, e.g. 2,00
                // becomes 2.00; this one string fills both the gross and net thickness of every
                // slab.
                espessura = cmd.ExecuteScalar().ToString().Replace(",",".");
                
                // Worked case: sequenciallotes 5 and qtdund 3 give three lots with sequences 5, 6
                // and 7, while i runs from 1 to 3 as the slab index.
                for (int i = 1; i <= qtdunds; i++)
                {
                    
                    // The value from NewKey is used as IDLOTE for all three rows of this lot.
                    string idlote = d.NewKey("IDLOTEPRD", globalcoligada,"T").ToString() ;

                    // Lot number is the block text, a dot, and the sequence padded to two digits,
                    // e.g. bloco B12 with sequence 7 gives B12.07; sequence 123 gives B12.123,
                    // because PadLeft never shortens.
                    string numlote = bloco.Text + "." + sequencial.ToString().PadLeft(2, '0');
                    // A fresh GUID per lot, stored in the GUID column of ZLOTEPRDCOMPL.
                    string guidlote = Guid.NewGuid().ToString();


                    //INSERINDO A BASE DO LOTE

                    SqlCommand cmdlote = new SqlCommand("INSERT INTO TLOTEPRD(CODCOLIGADA, IDLOTE, IDPRD, IDSTATUS, NUMLOTE, RECCREATEDBY, " +
                                                        "RECCREATEDON, CAMPOLIVRE1, RECMODIFIEDON, RECMODIFIEDBY, DATAFABRICACAO, DATAENTRADA) VALUES"+
                                                        "(@codcoligada,@idlote,@idprd,@idstatus,@numlote,@user,GETDATE(),'ZaltaTor',GETDATE(),@user,GETDATE(),GETDATE())",conn,tr);
                    cmdlote.Parameters.AddWithValue("@codcoligada", globalcoligada);
                    cmdlote.Parameters.AddWithValue("@idlote", idlote);
                    cmdlote.Parameters.AddWithValue("@idprd", produto1);
                    cmdlote.Parameters.AddWithValue("@idstatus", statuslote.SelectedValue);
                    cmdlote.Parameters.AddWithValue("@numlote", numlote);
                    cmdlote.Parameters.AddWithValue("@user", user);

                    //INSERINDO COMPLEMENTO
                    SqlCommand cmdcompllote = new SqlCommand("INSERT INTO TLOTEPRDCOMPL(CODCOLIGADA, IDLOTE, RGPURO, PADRAO1, PADRAO2, PADRAO3) VALUES("+
                                                             "@codcoligada,@idlote,@rgpuro,@padrao1,@padrao2,@padrao3)",conn,tr);
                    cmdcompllote.Parameters.AddWithValue("@codcoligada", globalcoligada);
                    cmdcompllote.Parameters.AddWithValue("@idlote", idlote);
                    // RGPURO is the lot number with dots and hyphens removed, e.g. B12.07 becomes
                    // B1207.
                    cmdcompllote.Parameters.AddWithValue("@rgpuro", numlote.Replace(".","").Replace("-",""));
                    cmdcompllote.Parameters.AddWithValue("@padrao1", padrao1v);
                    cmdcompllote.Parameters.AddWithValue("@padrao2", padrao2v);
                    cmdcompllote.Parameters.AddWithValue("@padrao3", padrao3v);
                    // The base row is inserted before the complement row that shares its IDLOTE.
                    try
                    {
                        cmdlote.ExecuteNonQuery();
                        cmdcompllote.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Single quotes in the message are swapped for double quotes so the
                        // message does not close the single-quoted JavaScript string it is placed
                        // in.
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + ex.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                        // Rollback also undoes the lots written by earlier loop passes, e.g. a
                        // failure on the third of three lots leaves none of them.
                        tr.Rollback();
                        conn.Close();
                        // Returning here skips the commit at the end.
                        return;
                    }

                    //INSERINDO OS ZERINHOS

                    cmdlote.CommandText = "INSERT INTO ZLOTEPRDCOMPL (CODFRENTE, CODLOCALIZACAO, CODESTRUTURA, ULTIMOUSUARIO, GUID, IDAPONTAPRODUCAO, "+
                                          "SEQUENCIALCHAPA, TIPOPRD, ULTIMAALTERACAO, NUMBLORIGEM, CODORDEM, CODCOLIGADA, IDLOTE,"+
                                          "IDLOTEORIGEM, IDPRD, RGLOTE, DESCRICAOLOTE, USERNAME,COMPRIMENTOBRUTO,ALTURABRUTA, QUANTIDADEBRUTA, ESPESSURABRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA,"+
                                          "ESPESSURALIQUIDA, QUANTIDADELIQUIDA) VALUES(@frente,@local,'LctManual',@user,@guid,@sequencial,@chapa, 2, GETDATE(),@bloco,'', @codcoligada ,@idlote,NULL,@idprd,@numlote,@descricao,@user,@compbruto,@altbruta,@totalbruto,@espessura,@compliq,@altliq,@espessura,@totaliq)";
                    // cmdlote is reused: the parameters added for TLOTEPRD, including
                    // @codcoligada, @idlote, @idprd, @numlote and @user, remain in its collection
                    // and feed this statement too, so only the new names are added.
                    cmdlote.Parameters.AddWithValue("@frente", frentematerial.SelectedValue);
                    cmdlote.Parameters.AddWithValue("@local", dpLocal.SelectedValue);
                    cmdlote.Parameters.AddWithValue("@guid", guidlote);
                    // Values map by position: @sequencial fills IDAPONTAPRODUCAO, the loop index
                    // @chapa fills SEQUENCIALCHAPA, and TIPOPRD is written as 2.
                    cmdlote.Parameters.AddWithValue("@sequencial", sequencial);
                    cmdlote.Parameters.AddWithValue("@chapa", i);
                    cmdlote.Parameters.AddWithValue("@bloco", bloco.Text);
                    cmdlote.Parameters.AddWithValue("@descricao", produto.SelectedItem.Text);
                    // Measurements are sent as text with commas turned into dots, e.g. 3,25
                    // becomes 3.25, leaving SQL Server to convert them to the column types.
                    cmdlote.Parameters.AddWithValue("@compbruto", compbruto.Text.Replace(",","."));
                    cmdlote.Parameters.AddWithValue("@altbruta", altbruta.Text.Replace(",","."));
                    cmdlote.Parameters.AddWithValue("@totalbruto", totalbruto.Text.Replace(",","."));
                    cmdlote.Parameters.AddWithValue("@espessura", espessura);
                    cmdlote.Parameters.AddWithValue("@compliq", compliq.Text.Replace(",","."));
                    cmdlote.Parameters.AddWithValue("@altliq", altliq.Text.Replace(",","."));
                    cmdlote.Parameters.AddWithValue("@totaliq", totaliq.Text.Replace(",","."));
                    try
                    {
                        cmdlote.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + ex.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                        tr.Rollback();
                        conn.Close();
                        return;
                    }

                    // Advancing only after a lot is fully written gives the next pass the next lot
                    // number.
                    sequencial++;

                }//for loop
            }// SE NAO FOR  UNIQUE EXECUTA ESSE BLOCO!! USADO PARA CRIAR LOTES QUE NAO SAO DE BLOCO


            //SE FOR UNIQUE ESSE BLOCO EXECUTARA, (if unique)
            else
            { 
                 // Block path: exactly one lot, whose number is the block text itself with no
                 // sequence suffix.
                 string idlote = d.NewKey("IDLOTEPRD", globalcoligada,"T").ToString() ;

                    string numlote = bloco.Text;
                    string guidlote = Guid.NewGuid().ToString();


                    //INSERINDO A BASE DO LOTE

                    SqlCommand cmdlote = new SqlCommand("INSERT INTO TLOTEPRD(CODCOLIGADA, IDLOTE, IDPRD, IDSTATUS, NUMLOTE, RECCREATEDBY, "+
                                                        "RECCREATEDON, CAMPOLIVRE1, RECMODIFIEDON, RECMODIFIEDBY, DATAFABRICACAO, DATAENTRADA) VALUES"+
                                                        "(@codcoligada,@idlote,@idprd,@idstatus,@numlote,@user,GETDATE(),'ZaltaTor',GETDATE(),@user,GETDATE(),GETDATE())",conn,tr);
                    cmdlote.Parameters.AddWithValue("@codcoligada", globalcoligada);
                    cmdlote.Parameters.AddWithValue("@idlote", idlote);
                    cmdlote.Parameters.AddWithValue("@idprd", produto1);
                    cmdlote.Parameters.AddWithValue("@idstatus", statuslote.SelectedValue);
                    cmdlote.Parameters.AddWithValue("@numlote", numlote);
                    cmdlote.Parameters.AddWithValue("@user", user);

                    //INSERINDO COMPLEMENTO
                    SqlCommand cmdcompllote = new SqlCommand("INSERT INTO TLOTEPRDCOMPL(CODCOLIGADA, IDLOTE, RGPURO, PADRAO1, PADRAO2, PADRAO3) VALUES("+
                                                             "@codcoligada,@idlote,@rgpuro,@padrao1,@padrao2,@padrao3)",conn,tr);
                    cmdcompllote.Parameters.AddWithValue("@codcoligada", globalcoligada);
                    cmdcompllote.Parameters.AddWithValue("@idlote", idlote);
                    // For a block number such as B-12, this gives B12.
                    cmdcompllote.Parameters.AddWithValue("@rgpuro", numlote.Replace(".", "").Replace("-", ""));
                    cmdcompllote.Parameters.AddWithValue("@padrao1", padrao1v);
                    cmdcompllote.Parameters.AddWithValue("@padrao2", padrao2v);
                    cmdcompllote.Parameters.AddWithValue("@padrao3", padrao3v);
                    try
                    {
                        cmdlote.ExecuteNonQuery();
                        cmdcompllote.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + ex.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                        tr.Rollback();
                        conn.Close();
                        return;
                    }

                    //INSERINDO OS ZERINHOS

                    cmdlote.CommandText = "INSERT INTO ZLOTEPRDCOMPL (CODFRENTE, CODLOCALIZACAO, CODESTRUTURA, ULTIMOUSUARIO, GUID, IDAPONTAPRODUCAO, " +
                                          "SEQUENCIALCHAPA, TIPOPRD, ULTIMAALTERACAO, NUMBLORIGEM, CODORDEM, CODCOLIGADA, IDLOTE," +
                                          "IDLOTEORIGEM, IDPRD, RGLOTE, DESCRICAOLOTE, USERNAME,COMPRIMENTOBRUTO,ALTURABRUTA, QUANTIDADEBRUTA, "+
                                          "ESPESSURABRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA," +
                                          "ESPESSURALIQUIDA, QUANTIDADELIQUIDA) VALUES(@frente,@local," +
                                          "'LctManual',@user,@guid,NULL,NULL, 1, GETDATE(),@bloco,'', @codcoligada" +
                                          " ,@idlote,NULL,@idprd,@numlote,@descricao," +
                                          "@user,@compbruto,@altbruta,@totalbruto," +
                                          "@largbruta,@compliq,@altliq," +
                                          "@largliq,@totaliq)";
                    // As in the slab path, the TLOTEPRD parameters left on cmdlote supply the
                    // shared values; this insert writes NULL to IDAPONTAPRODUCAO and
                    // SEQUENCIALCHAPA and 1 to TIPOPRD.
                    cmdlote.Parameters.AddWithValue("@frente", frentematerial.SelectedValue);
                    cmdlote.Parameters.AddWithValue("@local", dpLocal.SelectedValue);
                    cmdlote.Parameters.AddWithValue("@guid", guidlote);
                    cmdlote.Parameters.AddWithValue("@bloco", bloco.Text);
                    cmdlote.Parameters.AddWithValue("@descricao", produto.SelectedItem.Text);
                    cmdlote.Parameters.AddWithValue("@compbruto", compbruto.Text.Replace(",", "."));
                    cmdlote.Parameters.AddWithValue("@altbruta", altbruta.Text.Replace(",", "."));
                    cmdlote.Parameters.AddWithValue("@totalbruto", totalbruto.Text.Replace(",", "."));
                    // Block rows take both thickness columns from the width boxes largbruta and
                    // largliq instead of the product thickness lookup.
                    cmdlote.Parameters.AddWithValue("@largbruta", largbruta.Text.Replace(",", "."));
                    cmdlote.Parameters.AddWithValue("@compliq", compliq.Text.Replace(",", "."));
                    cmdlote.Parameters.AddWithValue("@altliq", altliq.Text.Replace(",", "."));
                    cmdlote.Parameters.AddWithValue("@largliq", largliq.Text.Replace(",", "."));
                    cmdlote.Parameters.AddWithValue("@totaliq", totaliq.Text.Replace(",", "."));
                    try
                    {
                        cmdlote.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "setvar", "toastr.warning('" + ex.Message.TrimEnd().Replace("'", "\"") + "').css('width','500px')", true);
                        tr.Rollback();
                        conn.Close();
                        return;
                    }   
            }
            // Reached only when every insert succeeded; each failure path has already rolled back
            // and returned.
            tr.Commit();
            conn.Close();
        }//metodo
    }
}
