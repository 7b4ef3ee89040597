namespace Zaltator
{
    public partial class postoedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
