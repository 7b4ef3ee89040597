namespace Zaltator
{
    public partial class repasseedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
