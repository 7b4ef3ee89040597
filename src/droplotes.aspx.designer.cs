namespace Zaltator
{
    public partial class droplotes
    {
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
