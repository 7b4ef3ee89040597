namespace Zaltator
{
    public partial class localizaedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
