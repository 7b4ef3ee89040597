namespace Zaltator
{
    public partial class listaficha
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.TextBox qtdconsumo;
        protected global::System.Web.UI.WebControls.Button btninsere;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCombo;
    }
}
