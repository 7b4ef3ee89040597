namespace Zaltator
{
    public partial class tablecostedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
        protected global::System.Web.UI.WebControls.GridView tablemov;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMov;
    }
}
