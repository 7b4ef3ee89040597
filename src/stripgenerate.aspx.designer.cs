namespace Zaltator
{
    public partial class stripgenerate
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox dataentrada;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.DropDownList dpLocal;
        protected global::System.Web.UI.WebControls.SqlDataSource dsLocal;
        protected global::System.Web.UI.WebControls.DropDownList codclassificacao;
        protected global::System.Web.UI.WebControls.SqlDataSource dsClassificacao;
        protected global::System.Web.UI.WebControls.TextBox Lote;
        protected global::System.Web.UI.WebControls.TextBox compmulti;
        protected global::System.Web.UI.WebControls.TextBox altmulti;
        protected global::System.Web.UI.WebControls.Button btngera;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMovEstoque;
    }
}
