/*
 * Keeps FormView1 in edit mode on every load, so dsConfig's record always shows as an edit form.
 * The update and save handlers do nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;

namespace Zaltator
{
    public partial class configpage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        { 
            // Set on every request, postbacks included, so the form never falls back to the
            // FormView's default read-only mode.
            FormView1.ChangeMode(FormViewMode.Edit); 

            if (!IsPostBack)
            {

                System.Configuration.Configuration conf = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");

            }


        }


        protected void FormView1_ItemUpdating(object sender, FormViewUpdateEventArgs e)
        {


        }


        protected void saveconfig2(object sender, EventArgs e)
        {


             

        }


      

    }
}
