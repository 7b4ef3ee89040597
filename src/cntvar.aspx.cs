/*
 * Lets only users cleared by Security.CheckUserPage for the uppercased session user see the page.
 * Others get a plain denial message and the response ends. Allowed users get the grid bound once
 * if needed, so its header row is marked as a table head.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Zaltator.classes;
using System.Net.Security;

namespace Zaltator
{
    public partial class cntvar : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Security security = new Security();
            if (!security.CheckUserPage(Convert.ToString(Session["user"]).ToUpper()))
            {
                Response.Clear();
                Response.Write("Usuário sem permissão para acessar este recurso !");
                Response.End();
                return;
            }

            if (GridView1.HeaderRow == null) GridView1.DataBind();
            GridView1.HeaderRow.TableSection = TableRowSection.TableHeader; 
        }




    }
}
