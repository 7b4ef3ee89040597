namespace Zaltator
{
    public partial class parecertec
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.Label lbl;
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divimgcarac;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlockDetail;
    }
}
