namespace Zaltator
{
    public partial class pranchas
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox filtro;
        protected global::System.Web.UI.WebControls.TextBox filtro2;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCarga;
    }
}
