namespace Zaltator
{
    public partial class postos
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Button Button4;
        protected global::System.Web.UI.WebControls.Button btnbuscacustomer;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCarga;
        protected global::System.Web.UI.WebControls.TextBox codposto;
        protected global::System.Web.UI.WebControls.TextBox dscposto;
    }
}
