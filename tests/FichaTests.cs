/*
 * Creates a new finishing sheet per test through the postform service and checks the sheet pages
 * against KESTRUTURA, KCOMPONENTE, KATVESTRUTURA and the change log ZLOGFICHATEC. NewSheet returns
 * the Browser and the sheet code. AddComponent adds a component under activity 02 through
 * kcompedit, and Ficha reads one value for a sheet as a string. The tests then edit, log, remove
 * and substitute components on their own sheet only, and use a second user, or no login at all, to
 * check what is refused.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Technical sheets: fichaedit, kcompedit, prodsub and listaeng, on sheets each test makes.</summary>
public class FichaTests
{
    /// <summary>A new finishing sheet saved as fichaedit's header form does (webservices postform, insert).</summary>
    static async Task<(Browser b, string ficha)> NewSheet()
    {
        var b = new Browser();
        await b.Login();
        // The code is T plus eight upper-case hex digits, new on each run.
        string ficha = "T" + Guid.NewGuid().ToString("N")[..8].ToUpper();
        Assert.Equal("true", await b.Service("postform", new()
        {
            ["fields"] = JsonSerializer.Serialize(new { CODESTRUTURA = ficha, DSCESTRUTURA = "FICHA DE TESTE", IDPRODUTO = "9702", FINALIDADE = "2", STATUSESTR = "1" }), ["values"] = "",
            ["key"] = JsonSerializer.Serialize(new { CODESTRUTURA = ficha }), ["table"] = "KESTRUTURA", ["type"] = "insert", ["codcoligada"] = ""
        }));
        return (b, ficha);
    }

    static async Task AddComponent(Browser b, string ficha, string idprd, string qtd)
    {
        string url = "kcompedit.aspx?id=-1&ficha=" + ficha;
        await b.Get(url);
        await b.PostBack(url, new() { ["produto"] = idprd, ["qtdusada"] = qtd, ["atividade"] = "02", ["btninsert"] = "Incluir" });
        // A successful insert answers with a script that reloads the opener and closes the pop-up,
        // so that script's presence is the check.
        Assert.Contains("window.opener.location.reload();window.close();", b.Page);
    }

    /// <summary>
    /// Convert.ToString turns a SQL NULL into an empty string, and the hardness check on SER-971
    /// depends on that.
    /// </summary>
    static string Ficha(string sql, string ficha) => Convert.ToString(Db.Scalar(sql, ("@f", ficha)));

    [Fact]
    public async Task A_sheet_gets_two_components_and_a_process_a_changed_component_is_logged_and_the_hardness_changes_only_that_sheet()
    {
        var (b, ficha) = await NewSheet();
        await AddComponent(b, ficha, "9704", "1500");
        await AddComponent(b, ficha, "9705", "100");
        Assert.Equal("2", Ficha("SELECT COUNT(*) FROM KCOMPONENTE WHERE CODESTRUTURA=@f AND (IDPRODUTO=9704 AND QTDUSADA=1500 OR IDPRODUTO=9705 AND QTDUSADA=100)", ficha));
        string sql = "addprocesso&codatividade=01&codestrutura=" + ficha;
        // singledit's queryexec runs the addprocesso action only with a valid token; a wrong token
        // gets the refusal text.
        Assert.Equal("Acesso Inválido - Token", await b.Http.GetStringAsync("singledit.aspx?get=queryexec&token=x&sql=" + sql));
        Assert.Equal("\"retorno:ok\"", await b.Http.GetStringAsync("singledit.aspx?get=queryexec&token=YOUR_ACCESS_TOKEN&sql=" + sql));
        // Two activity rows, 01 and 02, both recorded as created by the logged-in user.
        Assert.Equal("2", Ficha("SELECT COUNT(*) FROM KATVESTRUTURA WHERE CODESTRUTURA=@f AND CODATIVIDADE IN ('01', '02') AND RECCREATEDBY='mestre'", ficha));

        // The component's IDAUTOINC is its id in kcompedit, which opens in edit mode with it.
        string id = Ficha("SELECT IDAUTOINC FROM KCOMPONENTE WHERE CODESTRUTURA=@f AND IDPRODUTO=9704", ficha);
        string url = $"kcompedit.aspx?id={id}&ficha={ficha}";
        await b.Get(url);
        await b.PostBack(url, new() { ["produto"] = "9704", ["qtdusada"] = "2000", ["atividade"] = "02", ["btnpost"] = "Gravar" });
        Assert.Equal("2000.0000", Ficha("SELECT QTDUSADA FROM KCOMPONENTE WHERE IDAUTOINC=" + id + " AND CODESTRUTURA=@f", ficha));

        // OnSubmit is a page method posted as JSON, and its answer wraps the result in d.
        var answer = await b.Http.PostAsync("fichaedit.aspx/OnSubmit", new StringContent($"{{\"key\":\"{ficha}\",\"dureza\":\"7\"}}", Encoding.UTF8, "application/json"));
        Assert.Contains("\"d\":\"true\"", await answer.Content.ReadAsStringAsync());
        Assert.Equal("7", Ficha("SELECT DUREZA FROM KESTRUTURA WHERE CODESTRUTURA=@f", ficha));
        var operador = new Browser();
        await operador.Login("operador", "operador");
        // The same request from the operador login leaves the hardness at 7, and another sheet's
        // hardness stays empty, so the change reached only this sheet.
        await operador.Http.PostAsync("fichaedit.aspx/OnSubmit", new StringContent($"{{\"key\":\"{ficha}\",\"dureza\":\"9\"}}", Encoding.UTF8, "application/json"));
        Assert.Equal("7", Ficha("SELECT DUREZA FROM KESTRUTURA WHERE CODESTRUTURA=@f", ficha));
        Assert.Equal("", Ficha("SELECT DUREZA FROM KESTRUTURA WHERE CODESTRUTURA=@f", "SER-971"));
        // The new description carries an apostrophe, which later shows HTML-encoded as &#39;.
        Assert.Equal("true", await b.Service("postform", new()
        {
            ["fields"] = JsonSerializer.Serialize(new { DSCESTRUTURA = "FICHA D'ALTERADA", IDPRODUTO = "9702", FINALIDADE = "2", STATUSESTR = "1" }), ["values"] = "",
            ["key"] = JsonSerializer.Serialize(new { CODESTRUTURA = ficha }), ["table"] = "KESTRUTURA", ["type"] = "update", ["codcoligada"] = ""
        }));

        var page = await b.Get("fichaedit.aspx?id=" + ficha);
        // fichaedit lists each logged change as field, old value and new value: the quantity went
        // from 1500 to 2000, and the description changed.
        Assert.Matches("<td>QUANTIDADE - IDPRD 9704</td><td>1500.0000</td><td>2000</td>", page);
        Assert.Matches("<td>DSCESTRUTURA</td><td>FICHA DE TESTE</td><td>FICHA D&#39;ALTERADA</td>", page);
        Assert.Contains("<td>LAMINA DE TEAR</td><td>100.0000</td>", page);
        Assert.Contains("<td>01</td><td>SERRAGEM</td>", page);
        Assert.Contains(">" + ficha + "</a></td><td>FICHA D&#39;ALTERADA</td>", await b.Get("listaeng.aspx"));
    }

    [Fact]
    public async Task Listprod_lists_the_products_and_asks_for_a_new_login_after_the_session_expired()
    {
        var b = new Browser();
        await b.Login();
        // With a login the page links each product; without one it answers only with the
        // session-expired text.
        Assert.Contains("return false;\">9704</a>", await b.Get("listprod.aspx"));
        Assert.Equal("Sessão expirada. Faça novamente o login", await new Browser().Get("listprod.aspx"));
    }

    [Fact]
    public async Task Fichaedit_removes_a_component_and_a_process_and_logs_both()
    {
        var (b, ficha) = await NewSheet();
        await AddComponent(b, ficha, "9704", "1500");
        string url = "fichaedit.aspx?id=" + ficha;
        await b.Get(url);
        // The remove button's generated name is read from the page and posted with its caption,
        // which is how a grid button click reaches the server. GridView3's row is removed first,
        // then GridView2's.
        await b.PostBack(url, new() { [Regex.Match(b.Page, "name=\"([^\"]*GridView3[^\"]*btnremove)\"").Groups[1].Value] = "Excluir" });
        await b.PostBack(url, new() { [Regex.Match(b.Page, "name=\"([^\"]*GridView2[^\"]*btnremove)\"").Groups[1].Value] = "Excluir" });
        // Both the component and the activity are gone, and each removal left one log row.
        Assert.Equal("0;0", Ficha("SELECT CAST((SELECT COUNT(*) FROM KCOMPONENTE WHERE CODESTRUTURA=@f) AS VARCHAR)+';'+CAST((SELECT COUNT(*) FROM KATVESTRUTURA WHERE CODESTRUTURA=@f) AS VARCHAR)", ficha));
        Assert.Equal("2", Ficha("SELECT COUNT(*) FROM ZLOGFICHATEC WHERE CODESTRUTURA=@f AND CAMPO IN ('EXCLUSÃO DE INSUMO/MP', 'EXCLUSÃO DE PROCESSO')", ficha));
    }

    [Fact]
    public async Task Prodsub_adds_a_substitute_component_found_by_name_and_removes_it()
    {
        var (b, ficha) = await NewSheet();
        await AddComponent(b, ficha, "9704", "1500");
        // The product search by name answers JSON to a logged-in user and a refusal text to a new
        // Browser.
        Assert.Equal("[{\"IDPRD\":9705,\"CODIGOPRD\":\"09.002\",\"NOMEFANTASIA\":\"LAMINA DE TEAR\"}]", await b.Http.GetStringAsync("singledit.aspx?get=querysql&sql=produtos&nome=LAMINA"));
        Assert.Equal("Usuário não Autenticado !", await new Browser().Http.GetStringAsync("singledit.aspx?get=querysql&sql=produtos&nome=LAMINA"));
        // prodsub opens for component 9704 of the sheet under activity 02, with qtd written with a
        // comma.
        string url = $"prodsub.aspx?ficha={ficha}&id=9704&idauto=1&atv=02&qtd=0,15";
        await b.Get(url);
        var page = await b.PostBack(url, new() { ["idproduto"] = "9705", ["btnadd"] = "Adicionar" });
        // The substitute row shows 1500.0000, the original component's quantity, not the qtd from
        // the address.
        Assert.Contains("<td>LAMINA DE TEAR</td><td>1500.0000</td>", page);
        await b.PostBack(url, new() { [Regex.Match(page, "name=\"([^\"]*btnremove)\"").Groups[1].Value] = "Remover" });
        Assert.Equal("0", Ficha("SELECT COUNT(*) FROM KCOMPSUBSTITUTO WHERE CODESTRUTURA=@f", ficha));
        await b.Get(url.Replace("0,15", "0'15"));
        Assert.Contains("numeric: \\\"0\\u002715\\\"", await b.PostBack(url.Replace("0,15", "0'15"), new() { ["idproduto"] = "9705", ["btnadd"] = "Adicionar" }));
    }
}
