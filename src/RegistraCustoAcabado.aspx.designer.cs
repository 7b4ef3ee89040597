namespace Zaltator
{
    public partial class regcusto
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Label lbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.DropDownList mes;
        protected global::System.Web.UI.WebControls.DropDownList ano;
        protected global::System.Web.UI.WebControls.DropDownList dpTemplate;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsTabela;
        protected global::System.Web.UI.UpdatePanel upbotao;
        protected global::System.Web.UI.WebControls.Button btndf;
    }
}
