namespace Zaltator
{
    public partial class bundledef
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbbundle;
    }
}
