namespace Zaltator
{
    public partial class context
    {
        protected global::System.Web.UI.WebControls.DropDownList codcoligada;
        protected global::System.Web.UI.WebControls.SqlDataSource dsFiliais;
    }
}
