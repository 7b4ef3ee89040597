namespace Zaltator
{
    public partial class inblockapp
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbl;
    }
}
