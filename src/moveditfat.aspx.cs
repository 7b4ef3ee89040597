/*
 * Its load handler is empty, so this page adds no server-side logic to what its declared controls
 * do.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Zaltator.wstotvs;

namespace Zaltator
{
    public partial class moveditfat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
