/*
 * Page class with an empty load handler and no handlers of its own; its controls come from the
 * designer part.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Security;
using Zaltator;
using Zaltator.classes;

namespace Zaltator
{
    public partial class orderedit : System.Web.UI.Page
    {


        protected void Page_Load(object sender, EventArgs e)
        {

            
        }


    }
}
