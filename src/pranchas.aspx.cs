/*
 * Lists ZZALTATOR405 records and deletes one when its button is clicked, but only if the user
 * holds the delprancha permission.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Security;
using Zaltator;

namespace Zaltator
{
    public partial class pranchas : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding first ensures a header row exists to mark as thead.
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }


        protected void delete(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            // The record ID comes from the clicked button's CommandArgument.
            string id = b.CommandArgument;

            Zaltator.classes.Security sec = new Zaltator.classes.Security();

            if (sec.CheckRecurso("delprancha", Session["user"].ToString()))
            {

            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand cmd = new SqlCommand("DELETE FROM ZZALTATOR405 WHERE ID = @ID", con);
            cmd.Parameters.AddWithValue("@ID", id);
            con.Open();
            cmd.ExecuteNonQuery();
            con.Close();
            // Reloading the same URL rebinds the list without the deleted row.
            Response.Redirect(Request.Url.ToString());
        }
            else
            {
            // Without the permission nothing is deleted, and the browser shows an alert.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "setvar", "alert('Usuário sem permissão para excluir registros desta tabela !')",true);
   
        }
}
    }
}
