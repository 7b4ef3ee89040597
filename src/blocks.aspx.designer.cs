namespace Zaltator
{
    public partial class blocks
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.Button btnfiltro;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
        protected global::System.Web.UI.UpdatePanel upModal;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocks;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Button Button3;
    }
}
