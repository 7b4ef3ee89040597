namespace Zaltator
{
    public partial class singledit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
