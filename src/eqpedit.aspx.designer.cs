namespace Zaltator {
    
    
    public partial class eqpedit {
        
        /// <summary>
        /// Controle frmEdit.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código-fonte.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm frmEdit;
    }
}
