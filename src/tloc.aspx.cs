/*
 * Shows a grid that is bound when needed, with handlers that fill the data source's command
 * parameters from the session before each select.
 */
namespace Zaltator
{
    using System;
    using System.Web;                           
    using System.Web.UI;                        
    using System.Web.UI.WebControls;            
    using System.Web.UI.HtmlControls;           
    using System.Data.SqlClient;

    public partial class tloc : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;
        }

        protected void dsBase_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            // Parameters are set by position, so the first one must be the company code. A missing
            // codcoligada session value fails at this point.
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
        }

        protected void dsBase_Selecting1(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
            // Works like the handler above, and also fixes the second parameter to the string '1'.
            e.Command.Parameters[1].Value = "1";
        }

    }
}
