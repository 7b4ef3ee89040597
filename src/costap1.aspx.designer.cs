namespace Zaltator
{
    public partial class costap1
    {
        protected global::System.Web.UI.WebControls.DropDownList dpTemplate;
        protected global::System.Web.UI.WebControls.DropDownList mes;
        protected global::System.Web.UI.WebControls.DropDownList ano;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.GridView GridView3;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
        protected global::System.Web.UI.WebControls.SqlDataSource dsTotal;
        protected global::System.Web.UI.WebControls.SqlDataSource dscomponentes;
    }
}
