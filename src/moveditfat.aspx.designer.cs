namespace Zaltator
{
    public partial class moveditfat
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEditPedido;
        protected global::System.Web.UI.WebControls.TextBox qtdconsumo;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsConsumo;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
    }
}
