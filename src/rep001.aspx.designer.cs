namespace Zaltator
{
    public partial class rep001
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
