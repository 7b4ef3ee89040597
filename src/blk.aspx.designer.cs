namespace Zaltator
{
    public partial class blk
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.TextBox dtinicial;
        protected global::System.Web.UI.WebControls.TextBox dtfinal;
        protected global::System.Web.UI.WebControls.Button btndf;
    }
}
