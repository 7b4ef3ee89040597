/*
 * Shows a grid that is bound when needed and passes the id query value to client script.
 */
namespace Zaltator
{
    using System;
    using System.Web;                           
    using System.Web.UI;                        
    using System.Web.UI.WebControls;            
    using System.Web.UI.HtmlControls;           
    using System.Data.SqlClient;

    public partial class tablecostedit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (tablemov.HeaderRow == null) tablemov.DataBind();
            tablemov.HeaderRow.TableSection = TableRowSection.TableHeader; 

            if (!IsPostBack)
            {
                // JavaScriptStringEncode escapes quotes and backslashes, so the id cannot break
                // out of the codigotabela string literal. The script is registered on the first
                // request only.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "vartable", "var codigotabela='" + HttpUtility.JavaScriptStringEncode(Request.QueryString["id"]) + "';", true);

            }
        }
    }
}
