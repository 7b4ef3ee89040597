namespace Zaltator
{
    public partial class katvedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
