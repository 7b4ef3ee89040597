namespace Zaltator
{
    public partial class cargamont
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
