namespace Zaltator
{
    public partial class vincdocpos
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputFile File1;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton Submit1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Label lbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.TextBox numerobloco;
        protected global::System.Web.UI.UpdatePanel upbotao;
        protected global::System.Web.UI.WebControls.Button btndf;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.SqlDataSource dsFiles;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl docarea;
        protected global::System.Web.UI.WebControls.SqlDataSource dsPosEmbarque;
    }
}
