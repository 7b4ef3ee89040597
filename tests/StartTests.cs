/*
 * Checks login, logout, switching company and the CheckLogin service, each test on its own Browser
 * so the cookies start empty. Db is read where a page cannot show the result. The company test
 * changes the user's stored last company and sets it back to 1 in finally, so later logins start
 * on company 1.
 */
using Xunit;

namespace Zaltator.Tests;

public class StartTests
{
    [Fact]
    public async Task Login_with_the_right_password_reaches_the_home_page_with_the_menu()
    {
        var b = new Browser();
        var home = await b.Login();
        // Login() with no arguments must land on the home page with the user shown in capitals and
        // the link that opens SerradaEdit with order -1.
        Assert.Contains("Bem-vindo ao ZaltaTor", home);
        Assert.Contains("<span id=\"loggeduser\">MESTRE</span>", home);
        Assert.Contains("href=\"SerradaEdit.aspx?order=-1\"", home);
    }

    [Fact]
    public async Task Login_with_a_wrong_password_stays_on_the_login_page_with_a_message()
    {
        var b = new Browser();
        var page = await b.Login("mestre", "errada");
        Assert.Contains("Usuário ou senha inválidos.", page);
        // The client follows redirects, so RequestMessage holds the last request; ending on
        // login.aspx shows that no session was opened.
        var answer = await b.Http.GetAsync("Default.aspx");
        Assert.EndsWith("/login.aspx", answer.RequestMessage.RequestUri.AbsolutePath);
    }

    [Fact]
    public async Task Sair_opens_the_login_page_and_ends_the_session()
    {
        var b = new Browser();
        await b.Login();
        // Only fetching login.aspx has to end the session, which the redirect of the next request
        // proves.
        await b.Get("login.aspx");
        var answer = await b.Http.GetAsync("Default.aspx");
        Assert.EndsWith("/login.aspx", answer.RequestMessage.RequestUri.AbsolutePath);
    }

    [Fact]
    public async Task Switching_company_in_context_changes_the_session_and_the_users_last_company()
    {
        var b = new Browser();
        await b.Login();
        try
        {
            await b.Get("context.aspx");
            var page = await b.PostBack("context.aspx", new() { ["codcoligada"] = "2" }, "codcoligada");
            Assert.Contains("<option value=\"1\">1 - Zaltator II Matriz</option>", page);
            var home = await b.Get("Default.aspx?colig=2&codfilial=1");
            Assert.Contains("Coligada 2, filial 1.", home);
            // The last company is read from GUSUARIO because it must be kept beyond the session.
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT ULTIMACOLIGADA FROM GUSUARIO WHERE CODUSUARIO=@u", ("@u", "mestre"))));
        }
        finally
        {
            Db.Exec("UPDATE GUSUARIO SET ULTIMACOLIGADA=1 WHERE CODUSUARIO=@u", ("@u", "mestre"));
        }
    }

    [Fact]
    public async Task CheckLogin_answers_true_for_the_right_password_and_false_for_a_wrong_one()
    {
        var b = new Browser();
        await b.Login();
        // The password is checked again for a given user and IP, and the answer is the text "true"
        // or "false".
        Assert.Equal("true", await b.Service("CheckLogin", new() { ["user"] = "mestre", ["password"] = "zaltator", ["ip"] = "127.0.0.1" }));
        Assert.Equal("false", await b.Service("CheckLogin", new() { ["user"] = "mestre", ["password"] = "errada", ["ip"] = "127.0.0.1" }));
    }
}
