namespace Zaltator
{
    public partial class serradalabel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.SqlDataSource dsLista;

        protected global::System.Web.UI.WebControls.ListView ListView1;
    }
}
