namespace Zaltator
{
    public partial class listapar
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCarga;
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsParametros;
        protected global::System.Web.UI.WebControls.SqlDataSource dsTipoMOv;
    }
}
