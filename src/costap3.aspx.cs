/*
 * Page code-behind with an empty Page_Load, so no server-side logic of its own runs on load or on
 * postback.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.Configuration;

using Sofint.Lib;


namespace Zaltator
{
    public partial class costap3 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
