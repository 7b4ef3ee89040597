/*
 * Page class whose load handler is empty, so on every request it runs no code of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Zaltator.classes;

namespace Zaltator
{
    public partial class cargarom : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

             

        }
    }
}
