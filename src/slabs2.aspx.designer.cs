namespace Zaltator
{
    public partial class slabs2
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
