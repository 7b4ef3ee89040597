namespace Zaltator
{
    public partial class benerep
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.TextBox tbBloco;
        protected global::System.Web.UI.WebControls.DropDownList estagioorigem;
        protected global::System.Web.UI.WebControls.Button btnbuscacustomer;
        protected global::System.Web.UI.WebControls.DropDownList estagiofim;
        protected global::System.Web.UI.WebControls.TextBox datamov;
        protected global::System.Web.UI.WebControls.TextBox compmulti;
        protected global::System.Web.UI.WebControls.TextBox altmulti;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCarga;
    }
}
