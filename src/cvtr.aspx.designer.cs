namespace Zaltator
{
    public partial class cvtr
    {
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCarga;
    }
}
