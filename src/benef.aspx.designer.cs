namespace Zaltator
{
    public partial class benef
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbBloco;

        protected global::System.Web.UI.WebControls.DropDownList estagioorigem;

        protected global::System.Web.UI.WebControls.SqlDataSource dsOrigem;

        protected global::System.Web.UI.WebControls.DropDownList estagiofim;

        protected global::System.Web.UI.WebControls.SqlDataSource dsAcabados;

        protected global::System.Web.UI.WebControls.DropDownList dpPolitriz;

        protected global::System.Web.UI.WebControls.SqlDataSource dsPolitriz;

        protected global::System.Web.UI.WebControls.DropDownList dpLocal;

        protected global::System.Web.UI.WebControls.SqlDataSource dsLocal;

        protected global::System.Web.UI.WebControls.TextBox compmulti;

        protected global::System.Web.UI.WebControls.TextBox altmulti;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.SqlDataSource dsCarga;

        protected global::System.Web.UI.WebControls.DropDownList codmotivo;

        protected global::System.Web.UI.WebControls.SqlDataSource dsMotivos;
    }
}
