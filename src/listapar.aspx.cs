/*
 * Edit form page. Page_Load sends sessions without "autenticated" to the login page and puts
 * FormView1 in edit mode on load. Both data sources take the session's codcoligada as their first
 * parameter, and dsParametros gets a fixed "1" as its second.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Newtonsoft.Json;
using static Zaltator.classes.DAO;

namespace Zaltator
{
    public partial class listapar : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["autenticated"] == null)
            {
                Response.Redirect("~/login.aspx");
            }
            FormView1.ChangeMode(FormViewMode.Edit);

        }

        protected void dsParametros_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();
            e.Command.Parameters[1].Value = "1";

        }


        protected void btnPost_Click(object sender, EventArgs e)
        {
            // false skips page validation before the update runs.
            FormView1.UpdateItem(false);

        }

        protected void dsTipoMOv_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Command.Parameters[0].Value = Session["codcoligada"].ToString();  
        }
    }
}
