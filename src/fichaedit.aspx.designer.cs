namespace Zaltator
{
    public partial class fichaedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel panelgrid;

        protected global::System.Web.UI.WebControls.GridView GridView2;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.GridView GridView3;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.SqlDataSource dsLog;

        protected global::System.Web.UI.WebControls.SqlDataSource dsCombo;

        protected global::System.Web.UI.WebControls.SqlDataSource dsMp;

        protected global::System.Web.UI.WebControls.SqlDataSource dsAtv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dialog_processo;
    }
}
