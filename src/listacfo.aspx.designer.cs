namespace Zaltator
{
    public partial class listacfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
