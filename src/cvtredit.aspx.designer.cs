namespace Zaltator
{
    public partial class cvtredit
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel9;
        protected global::System.Web.UI.WebControls.DropDownList dpLotes;
        protected global::System.Web.UI.WebControls.Label arealote;
        protected global::System.Web.UI.WebControls.HiddenField arealote2;
        protected global::System.Web.UI.WebControls.TextBox qtdund;
        protected global::System.Web.UI.WebControls.TextBox m2_lote;
        protected global::System.Web.UI.WebControls.TextBox TextBox1;
        protected global::System.Web.UI.WebControls.TextBox TextBox2;
        protected global::System.Web.UI.WebControls.TextBox TextBox3;
        protected global::System.Web.UI.WebControls.SqlDataSource dsLotesDisponiveis;
    }
}
