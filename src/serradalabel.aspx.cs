/*
 * When the query string's type is "op", reads the ZLOTEPRDCOMPL rows whose CODORDEM equals the
 * ordem parameter and binds them to ListView1; any other request binds nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Zaltator
{
    public partial class serradalabel : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["type"] == "op")
            {
                string ordem = Request.QueryString["ordem"];

                System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("SELECT * FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODORDEM=@ordem", conn);
                // If ordem is absent from the query string, the parameter is sent as NULL instead
                // of throwing.
                cmd.Parameters.AddWithValue("@ordem", (object)ordem ?? DBNull.Value);

                conn.Open();
                ListView1.DataSource = cmd.ExecuteReader();
                // Binding consumes the open reader, so it must finish before the connection
                // closes.
                ListView1.DataBind();
                conn.Close();


            }
        }
    }
}
