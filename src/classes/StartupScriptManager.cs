using System;

namespace Zaltator.classes
{
    /// <summary>
    /// No Mono, ScriptManager.RegisterStartupScript só chega ao navegador com um ScriptManager na página, que
    /// escreve "Sys.Application.initialize();" colado ao último script registrado (os da app não terminam em ';').
    /// O Web.config mapeia todo asp:ScriptManager para esta classe, que separa os scripts da app com uma quebra de linha.
    /// </summary>
    public class StartupScriptManager : System.Web.UI.ScriptManager
    {
        protected override void OnPreRender(EventArgs e)
        {
            Page.PreRenderComplete += (s, a) => Page.ClientScript.RegisterStartupScript(typeof(StartupScriptManager), "fim", "\n", true);
            base.OnPreRender(e);
        }
    }
}
