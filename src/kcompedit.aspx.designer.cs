namespace Zaltator
{
    public partial class kcompedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsComponente;
        protected global::System.Web.UI.WebControls.SqlDataSource dsProdutos;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAtv;
    }
}
