namespace Zaltator
{
    public partial class linetempedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
