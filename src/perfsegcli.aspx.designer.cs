namespace Zaltator
{
    public partial class perfsegcli
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button Button4;
    }
}
