namespace Zaltator {
    
    
    public partial class eletrobundle {
        
        /// <summary>
        /// Controle form1.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Controle ScriptManager1.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        
        /// <summary>
        /// Controle lbl.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lbl;
        
        /// <summary>
        /// Controle titleblock.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleblock;
        
        /// <summary>
        /// Controle numerobloco.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox numerobloco;
        
        /// <summary>
        /// Controle upbotao.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel upbotao;
        
        /// <summary>
        /// Controle btndf.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btndf;
        
        /// <summary>
        /// Controle UpdatePanel1.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        
        /// <summary>
        /// Controle GridView1.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.WebControls.GridView GridView1;
        
        /// <summary>
        /// Controle dsBlocos.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.WebControls.SqlDataSource dsBlocos;
    }
}
