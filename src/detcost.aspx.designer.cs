namespace Zaltator
{
    public partial class detcost
    {
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
