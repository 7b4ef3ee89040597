/*
 * The Page_Load handler is empty, so this page runs no server-side logic of its own.
 */
using System;



using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;


namespace Zaltator 
{
    public partial class slabs2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
