namespace Zaltator
{
    public partial class quadedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
