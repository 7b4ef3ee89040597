namespace Zaltator
{
    public partial class upbundles
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
