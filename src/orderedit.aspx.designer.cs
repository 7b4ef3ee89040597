namespace Zaltator
{
    public partial class orderedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEditPedido;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Button btnconcluir;
        protected global::System.Web.UI.WebControls.Button btngeranft;
        protected global::System.Web.UI.WebControls.HiddenField status;
        protected global::System.Web.UI.UpdatePanel updatepanel10;
        protected global::System.Web.UI.WebControls.GridView GridView2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.TextBox qtdconsumo;
        protected global::System.Web.UI.UpdatePanel updatepanelbutton1;
        protected global::System.Web.UI.WebControls.Button btnconfmodalconsumo;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel5;
        protected global::System.Web.UI.WebControls.GridView GridView3;
        protected global::System.Web.UI.UpdatePanel UpdatePanel8;
        protected global::System.Web.UI.WebControls.GridView GridView4;
        protected global::System.Web.UI.UpdatePanel UpdatePanel7;
        protected global::System.Web.UI.WebControls.Button btrefreshmov;
        protected global::System.Web.UI.UpdatePanel UpdatePanelMov;
        protected global::System.Web.UI.WebControls.GridView tablemov;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMov;
        protected global::System.Web.UI.UpdatePanel UpdatePanel9;
        protected global::System.Web.UI.WebControls.GridView GridView5;
        protected global::System.Web.UI.WebControls.SqlDataSource dsConsumo;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCusto;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMaoObra;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAptBloco;
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
        protected global::System.Web.UI.WebControls.SqlDataSource dsCombo;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAptMaoObra;
        protected global::System.Web.UI.WebControls.SqlDataSource dsParada;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAptParada;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
        protected global::System.Web.UI.WebControls.TextBox modaldthrinicio;
        protected global::System.Web.UI.WebControls.TextBox modaldthrfinal;
        protected global::System.Web.UI.UpdatePanel updatepanel2;
        protected global::System.Web.UI.WebControls.Button Button3;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList3;
        protected global::System.Web.UI.WebControls.TextBox dthrparadainicio;
        protected global::System.Web.UI.WebControls.TextBox dthrparadafim;
        protected global::System.Web.UI.WebControls.TextBox observacaoparada;
        protected global::System.Web.UI.UpdatePanel updatepanel3;
        protected global::System.Web.UI.WebControls.Button Button4;
        protected global::System.Web.UI.WebControls.TextBox buscabloco;
        protected global::System.Web.UI.UpdatePanel UpdatePanel6;
        protected global::System.Web.UI.WebControls.Button btndfd;
        protected global::System.Web.UI.UpdatePanel dropdownpanel;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList4;
        protected global::System.Web.UI.WebControls.TextBox qtdchapa1;
        protected global::System.Web.UI.WebControls.TextBox qtdchapa2;
        protected global::System.Web.UI.WebControls.TextBox qtdchapa3;
        protected global::System.Web.UI.WebControls.TextBox qtdchapa4;
        protected global::System.Web.UI.UpdatePanel updatepanel4;
        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
