namespace Zaltator
{
    public partial class maoobraedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
