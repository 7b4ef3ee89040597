/*
 * Sets the title from the HTML-encoded slab query value; if the value is missing, the title is
 * only the prefix.
 */
using System;
using System.Data.SqlClient;
using Sofint.Lib;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Zaltator
{
    public partial class bundledef : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = "RDC - Chapa: " + System.Web.HttpUtility.HtmlEncode(Request.QueryString["slab"]);
            
        }

      


    }

}
