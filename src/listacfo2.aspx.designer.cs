namespace Zaltator
{
    public partial class listacfo2
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
