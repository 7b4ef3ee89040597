namespace Zaltator
{
    public partial class newlotes
    {
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.TextBox bloco;
        protected global::System.Web.UI.WebControls.DropDownList produto;
        protected global::System.Web.UI.WebControls.DropDownList frentematerial;
        protected global::System.Web.UI.WebControls.DropDownList statuslote;
        protected global::System.Web.UI.WebControls.DropDownList dpLocal;
        protected global::System.Web.UI.WebControls.DropDownList padrao1;
        protected global::System.Web.UI.WebControls.DropDownList padrao2;
        protected global::System.Web.UI.WebControls.DropDownList padrao3;
        protected global::System.Web.UI.WebControls.TextBox sequenciallotes;
        protected global::System.Web.UI.WebControls.TextBox qtdund;
        protected global::System.Web.UI.WebControls.TextBox compbruto;
        protected global::System.Web.UI.WebControls.TextBox largbruta;
        protected global::System.Web.UI.WebControls.TextBox altbruta;
        protected global::System.Web.UI.WebControls.TextBox compliq;
        protected global::System.Web.UI.WebControls.TextBox largliq;
        protected global::System.Web.UI.WebControls.TextBox altliq;
        protected global::System.Web.UI.WebControls.TextBox totalbruto;
        protected global::System.Web.UI.WebControls.TextBox totaliq;
    }
}
