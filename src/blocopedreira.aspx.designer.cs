namespace Zaltator
{
    public partial class blocopedreira
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divview;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor Button2;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor A1;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor A2;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor Button7;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
        protected global::System.Web.UI.WebControls.SqlDataSource dsStatus;
    }
}
