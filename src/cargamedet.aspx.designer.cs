namespace Zaltator
{
    public partial class cargamedet
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        protected global::System.Web.UI.WebControls.Label lbl;
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.WebControls.Button btnitens;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl H1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl imgcarga;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCargaDetalhe;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Button UploadButton;
    }
}
