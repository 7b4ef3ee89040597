namespace Zaltator
{
    public partial class perfseg
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button Button4;
    }
}
