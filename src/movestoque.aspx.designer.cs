namespace Zaltator
{
    public partial class movestoque
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox dataentrada;

        protected global::System.Web.UI.WebControls.Button btnentraestoque;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.GridView GridView2;

        protected global::System.Web.UI.WebControls.SqlDataSource dsMovEstoque;

        protected global::System.Web.UI.WebControls.SqlDataSource dsMovEstoque2;
    }
}
