namespace Zaltator
{
    public partial class geralabel001
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
