namespace Zaltator
{
    public partial class labels001
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer1;
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSource2;
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSource1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    }
}
