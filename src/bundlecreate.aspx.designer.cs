namespace Zaltator
{
    public partial class bundlecreate
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox codcavalete;
        protected global::System.Web.UI.WebControls.TextBox pesoliquido;
        protected global::System.Web.UI.WebControls.TextBox pesobruto;
        protected global::System.Web.UI.WebControls.DropDownList codclassificacao2;
        protected global::System.Web.UI.WebControls.SqlDataSource dsLocal;
    }
}
