namespace Zaltator
{
    public partial class SiteMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navbarmain;
        protected global::System.Web.UI.WebControls.Label loggeduser;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navbarsingle;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
    }
}
