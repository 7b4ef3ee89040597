namespace Zaltator
{
    public partial class movedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEditPedido;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel updatepanel10;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.TextBox qtdconsumo;
        protected global::System.Web.UI.UpdatePanel updatepanelbutton1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsConsumo;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
    }
}
