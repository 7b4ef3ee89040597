/*
 * Links materials to defects. The button inserts the pair chosen in the two drop-down lists, and
 * the grid's Dela command deletes a pair. Both actions rebind the grid and refresh its update
 * panel.
 */
namespace Zaltator
{
    using System;
    using System.Web;                           
    using System.Web.UI;                        
    using System.Web.UI.WebControls;            
    using System.Web.UI.HtmlControls;           
    using System.Data.SqlClient;
    using System.Configuration;

    public partial class vincdef : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

          
        }

        protected void Vinc_Click(object sender, EventArgs e)
        {
            SqlConnection _conect = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
             _conect.Open();
            SqlCommand _cmda = new SqlCommand("INSERT INTO ZSDVINCDEF (CODMATERIAL, CODDEFEITO) VALUES (@codmaterial, @coddefeito)", _conect);
            _cmda.Parameters.AddWithValue("@codmaterial", DropDownList1.SelectedValue.ToString());
            _cmda.Parameters.AddWithValue("@coddefeito", DropDownList2.SelectedValue.ToString());
            // Any insert failure, not only a duplicate pair, closes the connection and shows the
            // same already-linked warning. The grid is rebound and its panel refreshed only when
            // the insert succeeds.
            try { _cmda.ExecuteNonQuery(); _conect.Close(); GridView1.DataBind(); UpdatePanelItens.Update(); }
            catch { _conect.Close(); Page.ClientScript.RegisterStartupScript(GetType(), "toastr_message", "toastr.warning('Material/Defeito já foram vinculados !', 'Aviso');", true); }
        
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
          
            if (e.CommandName == "Dela")
            {
                // CommandArgument holds the material and the defect joined by ';', so 'M01;D3'
                // gives material 'M01' and defect 'D3'. An argument with no ';' makes the read at
                // index 1 throw.
                string[] commandArgs = e.CommandArgument.ToString().Split(new char[] { ';' });
                string _codmaterial = commandArgs[0].ToString();
                string _coddefeito = commandArgs[1].ToString();


                SqlConnection _conect = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                _conect.Open();
                SqlCommand _cmda = new SqlCommand("DELETE FROM ZSDVINCDEF WHERE CODMATERIAL=@codmaterial AND CODDEFEITO=@coddefeito", _conect);
                _cmda.Parameters.AddWithValue("@codmaterial", _codmaterial);
                _cmda.Parameters.AddWithValue("@coddefeito", _coddefeito);
                // Unlike the insert, a delete error is not caught inside this handler.
                _cmda.ExecuteNonQuery(); _conect.Close(); GridView1.DataBind(); UpdatePanelItens.Update();


            }

        }
    }
}
