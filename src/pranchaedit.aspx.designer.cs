namespace Zaltator
{
    public partial class pranchaedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
