namespace Zaltator
{
    public partial class loteedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEditPadrao;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsLogs;
        protected global::System.Web.UI.UpdatePanel UpdatePanel7;
        protected global::System.Web.UI.WebControls.Button btrefreshmov;
        protected global::System.Web.UI.UpdatePanel UpdatePanelMov;
        protected global::System.Web.UI.WebControls.GridView tablemov;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMov;
    }
}
