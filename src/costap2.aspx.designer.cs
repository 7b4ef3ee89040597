namespace Zaltator
{
    public partial class costap2
    {
        protected global::System.Web.UI.WebControls.TextBox numerobloco;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
        protected global::System.Web.UI.WebControls.SqlDataSource dsSerrada;
    }
}
