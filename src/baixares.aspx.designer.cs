namespace Zaltator
{
    public partial class baixares
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
