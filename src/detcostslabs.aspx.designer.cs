namespace Zaltator
{
    public partial class detcostslabs
    {
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
