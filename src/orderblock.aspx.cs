/*
 * Lists sales orders of type 2.1.01 for company 1, reading the stoneconnection connection string
 * on every load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI.WebControls;


namespace Zaltator
{
    public partial class OrderBlock : Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            dsPedBlock.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
        }

        protected void dsPedBlock_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Positional parameters: company first, then the movement type.
            e.Command.Parameters[0].Value = "1";            
            e.Command.Parameters[1].Value = "2.1.01";
        }

    }
}
