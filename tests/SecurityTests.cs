/*
 * Checks access control as a plain user meets it. Page permissions are granted and taken away
 * through the postpermis service, an action is refused without its resource, and an admin saves a
 * configuration value. Open reports where a GET ended, so a refused page shows up as the denied
 * address on Default.aspx.
 */
using Xunit;

namespace Zaltator.Tests;

public class SecurityTests
{
    /// <summary>
    /// Keeps the body in b.Page for the Contains checks, and returns the path and query of the
    /// request that produced the response, so a redirect is seen by its final address.
    /// </summary>
    static async Task<string> Open(Browser b, string page)
    {
        var answer = await b.Http.GetAsync(page);
        b.Page = await answer.Content.ReadAsStringAsync();
        return answer.RequestMessage.RequestUri.PathAndQuery;
    }

    [Fact]
    public async Task A_page_is_refused_until_postpermis_grants_it_and_refused_again_when_removed()
    {
        var operador = new Browser();
        await operador.Login("operador", "operador");
        // Without the permission, the user is sent to Default.aspx with param=denied.
        Assert.Equal("/Default.aspx?param=denied", await Open(operador, "userinvent.aspx"));
        Assert.Contains("Usuário sem permissão para acessar esta página.", operador.Page);
        // A user may not grant pages to themselves, and the refused call leaves access unchanged,
        // as the next Open shows.
        Assert.Equal("Usuário não tem permissão para alterar perfis de segurança !",
            await operador.Service("postpermis", new() { ["usuario"] = "operador", ["recursos"] = "userinvent.aspx;", ["context"] = "ZALTATOR" }));
        Assert.Equal("/Default.aspx?param=denied", await Open(operador, "userinvent.aspx"));

        var mestre = new Browser();
        await mestre.Login();
        try
        {
            // recursos is a ';'-terminated list that replaces the user's whole set. The empty list
            // in finally therefore removes every row, which the count of zero confirms.
            Assert.Equal("true", await mestre.Service("postpermis", new() { ["usuario"] = "operador", ["recursos"] = "userinvent.aspx;multiblocos;", ["context"] = "ZALTATOR" }));
            Assert.Equal("/userinvent.aspx", await Open(operador, "userinvent.aspx"));
            Assert.Contains("<td>operador</td><td>Operador</td><td>userinvent.aspx</td>", operador.Page);
        }
        finally
        {
            // Runs even when a check fails, so operador goes back to having no permissions.
            Assert.Equal("true", await mestre.Service("postpermis", new() { ["usuario"] = "operador", ["recursos"] = "", ["context"] = "ZALTATOR" }));
        }
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM ZZALTATORPERMIS WHERE CODUSUARIO=@u", ("@u", "operador"))));
        Assert.Equal("/Default.aspx?param=denied", await Open(operador, "userinvent.aspx"));
    }

    [Fact]
    public async Task An_action_behind_a_resource_is_refused_to_a_user_without_it()
    {
        var operador = new Browser();
        await operador.Login("operador", "operador");
        Assert.Equal("Usuário não tem permissão para usar o recurso de alterações múltiplas em Blocos !",
            await operador.Service("ChangeMultiBlocos", new() { ["lotes"] = "1", ["camposzlote"] = "", ["campostlote"] = "", ["camposcompl"] = "" }));
    }

    [Fact]
    public async Task Configpage_saves_a_changed_value_and_shows_it_after_a_reload()
    {
        var b = new Browser();
        await b.Login();
        await b.Get("configpage.aspx");
        try
        {
            // Only the SMTP box and the button are posted.
            await b.PostBack("configpage.aspx", new() { ["SMTP"] = "smtp.local", ["btnsalvar"] = "Salvar" });
            Assert.Contains("value=\"smtp.local\"", await b.Get("configpage.aspx"));
            Assert.Equal("smtp.local", Db.Scalar("SELECT SMTP FROM ZMAILPARAMS"));
        }
        finally
        {
            // Puts the value back to localhost for other runs.
            Db.Exec("UPDATE ZMAILPARAMS SET SMTP='localhost'");
        }
    }
}
