namespace Zaltator
{
    public partial class ordermiedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEditPedido;
    }
}
