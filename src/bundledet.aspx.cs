/*
 * Shows one bundle named by the bundle query value. Page_Load stores that value in cavalete, shows
 * it HTML-encoded in the label and the title, and gives dsCavalete and dsSlabs the configured
 * connection string. Both Selecting handlers then bind cavalete to their first parameter, which
 * relies on Page_Load having run first.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Zaltator
{
    public partial class bundledet : System.Web.UI.Page
    {
        private string cavalete = "";

        protected void Page_Load(object sender, EventArgs e)
        {

            // A request without a bundle value makes ToString throw here.
            cavalete = Request.QueryString["bundle"].ToString();

            lbl.Text = HttpUtility.HtmlEncode(cavalete);

            this.Page.Title = "ZaltaTor - Cavalete "+HttpUtility.HtmlEncode(cavalete);

            dsCavalete.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;

            dsSlabs.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;


        }
       


        #region eventos

        protected void dsCavalete_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Only the first parameter is set, so the data source's query is expected to use one
            // parameter for the bundle.
            e.Command.Parameters[0].Value = cavalete;
        }
        protected void dsSlabs_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = cavalete;
        }
        #endregion
    }
}
