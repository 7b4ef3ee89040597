namespace Zaltator
{
    public partial class vincdef
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.UpdatePanel UpdatePanelItens;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsVinculos;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMat;
        protected global::System.Web.UI.WebControls.SqlDataSource dsDefeitos;
    }
}
