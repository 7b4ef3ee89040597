/*
 * Page class with an empty load handler and no other handlers.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using Zaltator;

namespace Zaltator
{
    public partial class perfseg : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        
    }
}
