/*
 * Points the grid's SQL data source at a configured connection string on every load, and fills the
 * query's first parameter from an app setting just before each select runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Sofint.Lib;
using System.Web.UI.HtmlControls;
using System.Configuration;

namespace Zaltator
{
    public partial class eletrload : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


            dsLoadMI.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;




        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            
        }

        protected void dsLoadMI_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // The parameter is set by position, so the select command must keep this value in its
            // first slot.
            e.Command.Parameters[0].Value = ConfigurationManager.AppSettings["carregamentomi"].ToString();
            String s = dsLoadMI.SelectCommand.ToString();
        }


    }
}
