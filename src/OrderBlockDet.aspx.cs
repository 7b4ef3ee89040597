/*
 * Edits or creates a sales order header of type 2.1.01 for company 1, together with item lines
 * that are each linked to a lot (IDLOTE) picked from the blocks grid. The idmov query value
 * selects the order, and -1 puts the form in insert mode. In that mode a key is generated on first
 * load and then carried in a label across postbacks. After the insert, the page redirects to
 * itself with the new id, so later requests run in edit mode. Adding, deleting and repricing items
 * write straight to TITMMOV and TITMLOTEPRD with parameterised SQL, and a price change recomputes
 * the header totals in TMOV.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Data;
using System.Globalization;

using Zaltator.classes;

namespace Zaltator
{
    public partial class OrderBlockDet : Page
    {

        /// <summary>
        /// Order id taken from the query string on every load, where -1 means a new order; every
        /// handler below works on this value, not on newidmov.
        /// </summary>
        string idmov = String.Empty;
        string user = String.Empty;

        /// <summary>
        /// Movement type stamped on new orders; the listing page filters on the same value.
        /// </summary>
        string codtmv = String.Empty;

        /// <summary>
        /// Key for a new order, set only in insert mode and used for the insert parameters and for
        /// the redirect after the insert.
        /// </summary>
        string newidmov = String.Empty;

        DAO dao = new DAO();

        protected void Page_Load(object sender, EventArgs e)
        {
            // idmov, nummov and the session user must all be present, because each ToString here
            // fails on a missing value.
            idmov = Request.QueryString["idmov"].ToString();
            codtmv = "2.1.01";

            user = Session["user"].ToString();

            Page.Title = "Pedido de Vendas / Blocos - " + Request.QueryString["nummov"].ToString();

            // Edit is the default mode; the branch below switches to insert only when idmov is -1.
            FormView1.ChangeMode(FormViewMode.Edit);

            if (Request.QueryString["idmov"].ToString() == "-1") // inserir
            {
                FormView1.ChangeMode(FormViewMode.Insert);

                // On first load a fresh key is generated and shown in IDMOVLabel1. On postback the
                // label text is read back, so one key survives until the insert instead of a new
                // key being drawn on every request.
                newidmov = IsPostBack ? (FormView1.FindControl("IDMOVLabel1") as Label).Text : dao.NewKey("IDMOV", "1", "T").ToString();

                TextBox txtdtemissao = FormView1.FindControl("DATAEMISSAOTextBox") as TextBox;
                TextBox txtvalorliquido = FormView1.FindControl("VALORLIQUIDOTextBox") as TextBox;
                TextBox txtvalorbruto = FormView1.FindControl("VALORBRUTOTextBox") as TextBox;
                TextBox txtvalordesconto = FormView1.FindControl("VALORDESCTextBox") as TextBox;
                TextBox txtvalorseguro = FormView1.FindControl("VALORSEGUROTextBox") as TextBox;
                TextBox txtvalorfrete = FormView1.FindControl("VALORFRETETextBox") as TextBox;
                Label lblivmov = FormView1.FindControl("IDMOVLabel1") as Label;

                if (!IsPostBack) // no post-back ficam a chave mostrada e os valores digitados
                {
                    txtdtemissao.Text = DateTime.Today.ToString("dd/MM/yyyy");
                    txtvalorliquido.Text = "0,00";
                    txtvalorbruto.Text = "0,00";
                    txtvalorfrete.Text = "0,00";
                    txtvalorseguro.Text = "0,00";
                    txtvalordesconto.Text = "0,00";

                    lblivmov.Text = newidmov;
                }

                // These defaults are reset on every insert-mode load, so the insert always carries
                // the shown key, the user, status A and the type. The key also fills SUBSERIE.
                dsMov.InsertParameters["CODCOLIGADA"].DefaultValue = "1";
                dsMov.InsertParameters["IDMOV"].DefaultValue = newidmov;                
                dsMov.InsertParameters["USUARIOCRIACAO"].DefaultValue = user;
                dsMov.InsertParameters["STATUS"].DefaultValue = "A";
                dsMov.InsertParameters["SUBSERIE"].DefaultValue = newidmov;
                dsMov.InsertParameters["CODTMV"].DefaultValue = codtmv;
            }
        }

        protected void dsMov_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Parameters are filled by position, first the order id and then company 1, so their
            // declared order in the data source must match.
            e.Command.Parameters[0].Value = idmov;
            e.Command.Parameters[1].Value = 1;
        }

        protected void dsblocos_select(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Only the first parameter is set; it receives the order id.
            e.Command.Parameters[0].Value = idmov;
        }

        protected void itens_select(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = idmov;
            e.Command.Parameters[1].Value = 1;
        }

        protected void DeleteRowButton_Click(object sender, EventArgs e)
        {

        }

        public void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {

            // CommandArgument holds lot and sequence separated by a semicolon, so '57;3' gives
            // idlote 57 and item 3.
            if (e.CommandName == "Dela")
            {
                string[] parts = e.CommandArgument.ToString().Split(';');
                string idlote = parts[0];
                string nseqitm = parts[1];

                SqlDataSource SqlDataSource1 = new SqlDataSource();
                SqlDataSource1.ConnectionString = dsMov.ConnectionString;
                SqlDataSource1.DeleteParameters.Add("IDMOV", idmov);
                SqlDataSource1.DeleteParameters.Add("IDLOTE", idlote);
                SqlDataSource1.DeleteParameters.Add("NSEQITMMOV", nseqitm);

                // The lot link is matched by order and lot, not by sequence, and is removed before
                // the item row itself.
                SqlDataSource1.DeleteCommand = "DELETE FROM TITMLOTEPRD WHERE  IDMOV=@IDMOV AND IDLOTE=@IDLOTE AND CODCOLIGADA=1";                
                SqlDataSource1.Delete();

                SqlDataSource1.DeleteCommand = "DELETE FROM TITMMOV WHERE  IDMOV=@IDMOV AND NSEQITMMOV =@NSEQITMMOV AND CODCOLIGADA=1";
                SqlDataSource1.Delete();

                SqlDataSource1.Dispose();
                // Saves the header form without running validation.
                FormView1.UpdateItem(false);
            }
        }


        protected void btnPost_Click(object sender, EventArgs e)
        {            
            // Saves the header form without running validation controls.
            FormView1.UpdateItem(false);        
        }

      
        /// <summary>
        /// For each checked row in the blocks grid, adds one TITMMOV item and one TITMLOTEPRD link,
        /// numbering the items after the order's current highest NSEQITMMOV.
        /// </summary>
        protected void incblocos_click(object sender, EventArgs e)
        {
            GridView gridBlocos = FormView1.FindControl("GridViewBlocos") as GridView;
            SqlDataSource dsItens = FormView1.FindControl("dsItens") as SqlDataSource;

            SqlDataSource nseq = new SqlDataSource();
            nseq.ConnectionString = dsItens.ConnectionString;
            nseq.SelectCommand = "SELECT MAX(NSEQITMMOV) MAXIMO FROM TITMMOV(NOLOCK) WHERE CODCOLIGADA=1 AND IDMOV=@IDMOV";
            nseq.SelectParameters.Add("IDMOV", idmov);
            nseq.DataBind();
            DataView vw = (DataView)nseq.Select(DataSourceSelectArguments.Empty);
            nseq.Dispose();
            // MAX is NULL when the order has no items, which reads as empty text and leaves
            // numitmmov at 1. If the highest sequence is 3, the first checked row gets 4 and the
            // next gets 5.
            string max = vw.Table.Rows[0][0].ToString();
            int numitmmov = 1;
            if (max != "")
                numitmmov = Convert.ToInt32(max) + 1;

            foreach (GridViewRow row in gridBlocos.Rows)
            {
                CheckBox chk = (CheckBox)row.FindControl("CheckBox1");
                if (chk.Checked == true)
                {
                       
                    dsItens.InsertCommandType = SqlDataSourceCommandType.Text;                                              
                    // Column 9 of the grid row supplies the product and column 7 the quantity,
                    // with its comma turned into a point (2,5 becomes 2.5). Price and total start
                    // at 0 until they are set in the items grid.
                    dsItens.InsertCommand = "Insert into TITMMOV (CODCOLIGADA,PRECOUNITARIO,VALORTOTALITEM, IDMOV, NSEQITMMOV,NUMEROSEQUENCIAL, IDPRD, QUANTIDADE,RECCREATEDBY,RECCREATEDON,RECMODIFIEDBY,RECMODIFIEDON) VALUES (@A,0,0, @B, @C, @D, @E, @F,  @G, @H, @I, @J)";
                    dsItens.InsertParameters.Add("A", "1");
                    dsItens.InsertParameters.Add("B", idmov);                        
                    dsItens.InsertParameters.Add("C", numitmmov.ToString());                        
                    dsItens.InsertParameters.Add("D", numitmmov.ToString());                        
                    dsItens.InsertParameters.Add("E", row.Cells[9].Text);
                    dsItens.InsertParameters.Add("F", row.Cells[7].Text.Replace(",","."));
                    dsItens.InsertParameters.Add("G", user);
                    // The audit fields get the session user and the current server time as
                    // yyyyMMdd HH:mm:ss text.
                    dsItens.InsertParameters.Add("H", DateTime.Now.ToString("yyyyMMdd HH:mm:ss"));
                    dsItens.InsertParameters.Add("I", user);
                    dsItens.InsertParameters.Add("J", DateTime.Now.ToString("yyyyMMdd HH:mm:ss"));                        
                    dsItens.Insert();

                    // The named parameters are reused by resetting their defaults; the link row
                    // takes the lot from column 1 and the same quantity.
                    dsItens.InsertCommand = "Insert into TITMLOTEPRD (CODCOLIGADA, IDMOV, NSEQITMMOV,IDLOTE,QUANTIDADE2,RECCREATEDBY,RECCREATEDON,RECMODIFIEDBY,RECMODIFIEDON) \r\n" +
                                           "VALUES (@A, @B, @C, @D, @E, @F, @G, @H, @I)";
                    dsItens.InsertParameters["A"].DefaultValue = "1";                        
                    dsItens.InsertParameters["B"].DefaultValue = idmov;                        
                    dsItens.InsertParameters["C"].DefaultValue = numitmmov.ToString();
                    dsItens.InsertParameters["D"].DefaultValue = row.Cells[1].Text;
                    dsItens.InsertParameters["E"].DefaultValue = row.Cells[7].Text.Replace(",", ".");
                    dsItens.InsertParameters["F"].DefaultValue = user;
                    dsItens.InsertParameters["G"].DefaultValue = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                    dsItens.InsertParameters["H"].DefaultValue = user;
                    dsItens.InsertParameters["I"].DefaultValue = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                    // Drops J, the tenth parameter left over from the item insert, because this
                    // statement uses only A to I.
                    dsItens.InsertParameters.RemoveAt(9);
                    dsItens.Insert();

                    // Cleared so that the Add calls for the next checked row do not collide with
                    // names already in the collection.
                    dsItens.InsertParameters.Clear();

                    numitmmov++;

                }
                else
                { 

                }

            }
            gridBlocos.DataBind();

        }

        /// <summary>
        /// Sets the unit price of the edited item, then recomputes the order's gross and net totals
        /// over the same connection.
        /// </summary>
        protected void GridViewItens_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridView grd = FormView1.FindControl("GridViewItens") as GridView;
            TextBox txtpreco = grd.Rows[e.RowIndex].FindControl("precounit") as TextBox;
            // Cells[1] of the edited row holds the item sequence number.
            string seq = grd.Rows[e.RowIndex].Cells[1].Text.Replace(",", ".");
            SqlConnection cone = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            cone.Open();
            
            SqlCommand cd = new SqlCommand("UPDATE TITMMOV SET PRECOUNITARIO=@PRECO, VALORTOTALITEM=QUANTIDADE*@PRECO WHERE IDMOV=@IDMOV AND NSEQITMMOV=@SEQ AND CODCOLIGADA=1", cone);
            // The comma is turned into a point and the text is parsed with invariant culture, so
            // 12,50 becomes 12.50. The item total becomes quantity times this price.
            cd.Parameters.AddWithValue("@PRECO", Convert.ToDecimal(txtpreco.Text.Replace(",", "."), CultureInfo.InvariantCulture));
            cd.Parameters.AddWithValue("@IDMOV", idmov);
            cd.Parameters.AddWithValue("@SEQ", seq);
            cd.ExecuteNonQuery();

            // Gross is the sum of quantity times price, rounded to 2 places. Net is that sum minus
            // discount plus insurance, freight and expenses, with each null counted as 0. For
            // example, items summing 100.456 with discount 10 and freight 5 give gross 100.46 and
            // net 95.46.
            cd.CommandText = "UPDATE TMOV SET VALORBRUTO=(SELECT ROUND(SUM(QUANTIDADE*PRECOUNITARIO),2) FROM TITMMOV(NOLOCK)WHERE IDMOV=TMOV.IDMOV AND CODCOLIGADA=TMOV.CODCOLIGADA),\r\n" +
                                               "VALORLIQUIDO=(SELECT ROUND(SUM(QUANTIDADE*PRECOUNITARIO),2) FROM TITMMOV(NOLOCK)WHERE IDMOV=TMOV.IDMOV AND CODCOLIGADA=TMOV.CODCOLIGADA)-COALESCE(VALORDESC,0)+COALESCE(VALORSEGURO,0)+COALESCE(VALORFRETE,0)+COALESCE(VALORDESP,0) \r\n" +
                                       "WHERE IDMOV=@IDMOV  AND CODCOLIGADA=1";
            cd.ExecuteNonQuery();  
                       
            cone.Close();

        }

        protected void FormView1_Init(object sender, System.EventArgs e)
        {
            // Insert mode reuses the edit template, so FindControl returns the same controls in
            // both modes.
            FormView1.InsertItemTemplate = FormView1.EditItemTemplate;
        }

        protected void FormView1_DataBound(object sender, EventArgs e)
        {
            // Edit mode shows the save button and hides the insert button; insert mode does the
            // reverse.
            if (FormView1.CurrentMode == FormViewMode.Edit)
            {
                LinkButton btninsert = FormView1.FindControl("btninsert") as LinkButton;
                LinkButton btnedit = FormView1.FindControl("btnpost") as LinkButton;

                if (btnedit != null && btninsert != null)
                {
                    btninsert.Visible = false;
                    btnedit.Visible = true;
                }
            }
            else
              if (FormView1.CurrentMode == FormViewMode.Insert)
            {
                LinkButton btninsert = FormView1.FindControl("btninsert") as LinkButton;
                LinkButton btnedit = FormView1.FindControl("btnpost") as LinkButton;

                btninsert.Visible = true;
                btnedit.Visible = false;

            }
        }

        protected void FormView1_ItemInserted(object sender, FormViewInsertedEventArgs e)
        {
            // Replaces idmov=-1 in the URL with the new key (for example idmov=1234), so the
            // reload opens the saved order in edit mode.
            Response.Redirect(Request.Url.ToString().Replace("idmov=-1", "idmov=" + newidmov));
        }


    }
}
