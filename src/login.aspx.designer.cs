namespace Zaltator
{
    public partial class login
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox usuario;
        protected global::System.Web.UI.WebControls.TextBox senha;
        protected global::System.Web.UI.WebControls.Button btnLogin;
        protected global::System.Web.UI.WebControls.Label lblmsg;
    }
}
