namespace Zaltator
{
    public partial class prodedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
