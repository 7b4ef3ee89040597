/*
 * Exercises the register screens through a logged-in Browser. It covers the generic postform
 * service, which inserts, updates and deletes rows of a named table, the search pages that read
 * those rows back through postbacks, and the permission checks. Rows are created with random codes
 * so tests do not collide, and each effect is checked in the database through Db. Each search page
 * is first fetched with Get and then posted back. Generated control names, such as per-row
 * buttons, are pulled from the returned HTML with regular expressions. Settings a test changes are
 * reset in a finally block.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Registers, products, factory parameters and material defects.</summary>
public class CadastroTests
{
    /// <summary>
    /// Logs a new Browser in as the given user; with no arguments it uses the mestre account.
    /// </summary>
    static async Task<Browser> Login(string user = "mestre", string password = "zaltator")
    {
        var b = new Browser();
        await b.Login(user, password);
        return b;
    }

    /// <summary>
    /// Wraps the postform service. fields is the JSON of column values, key is the JSON of the key
    /// columns that pick the row, and type is insert, update or delete. codcoligada is left empty
    /// in every call here.
    /// </summary>
    static Task<string> PostForm(Browser b, string table, string type, string fields, string values, string key) =>
        b.Service("postform", new() { ["fields"] = fields, ["values"] = values, ["key"] = key, ["table"] = table, ["type"] = type, ["codcoligada"] = "" });

    static string Str(string sql, string code) => Convert.ToString(Db.Scalar(sql, ("@c", code)));

    [Fact]
    public async Task A_work_centre_is_created_found_edited_and_deleted_through_the_generic_form_leaving_another_company_alone()
    {
        var b = await Login();
        // Eight hex digits of a Guid keep the code unique. The key JSON holds only CODPOSTO,
        // without the company.
        string code = "P" + Guid.NewGuid().ToString("N")[..8].ToUpper(), key = JsonSerializer.Serialize(new { CODPOSTO = code });
        // A row with the same code in company 2 must survive every step. This shows that insert,
        // edit and delete stay within company 1.
        Db.Exec("INSERT INTO KPOSTO (CODCOLIGADA, CODFILIAL, CODPOSTO, DSCPOSTO) VALUES (2, 1, @c, 'OUTRA COLIGADA')", ("@c", code));
        Assert.Equal("true", await PostForm(b, "KPOSTO", "insert", JsonSerializer.Serialize(new { CODPOSTO = code, DSCPOSTO = "POLIDORA", CODCCUSTO = "01.02", CODDEPARTAMENTO = (string)null, LOCALESTOQUEINTERMEDIARIO = (string)null }), "", key));
        // The insert must fill company 1, branch 1 and the creating user, although none of them
        // were in the posted fields.
        Assert.Equal("1;1;mestre", Str("SELECT CAST(CODCOLIGADA AS VARCHAR)+';'+CAST(CODFILIAL AS VARCHAR)+';'+RECCREATEDBY FROM KPOSTO WHERE CODPOSTO=@c AND DSCPOSTO='POLIDORA'", code));

        await b.Get("postos.aspx");
        var page = await b.PostBack("postos.aspx", new() { ["input_pedido"] = code, ["input_data"] = "", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains($"href=\"postosedit.aspx?id={code}\">{code}</a></td><td>POLIDORA</td>", page);

        // The update sets only the listed columns, including a description that contains an
        // apostrophe.
        Assert.Equal("true", await PostForm(b, "KPOSTO", "update", JsonSerializer.Serialize(new { DSCPOSTO = "POLIDORA D'AGUA", CODCCUSTO = "01.02", CODDEPARTAMENTO = "02", LOCALESTOQUEINTERMEDIARIO = (string)null }), "", key));
        // getedit reads the chosen columns back as JSON. The company in the key is passed as the
        // text @CODCOLIGADA rather than a number. Uri.EscapeDataString keeps the JSON intact
        // inside the query string.
        var json = await b.Http.GetStringAsync("singledit.aspx?get=getedit&tabela=KPOSTO&campos=CODPOSTO, DSCPOSTO, CODDEPARTAMENTO&key=" + Uri.EscapeDataString(JsonSerializer.Serialize(new { CODPOSTO = code, CODCOLIGADA = "@CODCOLIGADA" })));
        Assert.Equal($"[{{\"CODPOSTO\":\"{code}\",\"DSCPOSTO\":\"POLIDORA D\\u0027AGUA\",\"CODDEPARTAMENTO\":\"02\"}}]", json);
        Assert.Equal("mestre", Str("SELECT RECMODIFIEDBY FROM KPOSTO WHERE CODPOSTO=@c AND CODCOLIGADA=1", code));
        // A new Browser that never logged in gets the plain-text refusal instead of data.
        Assert.Equal("Usuário não Autenticado !", await new Browser().Http.GetStringAsync("singledit.aspx?get=getedit&tabela=KPOSTO&campos=DSCPOSTO&key=" + Uri.EscapeDataString(key)));

        Assert.Equal("true", await PostForm(b, "KPOSTO", "delete", "", "", key));
        // STRING_AGG over every row with this code returns only the company 2 description, so the
        // delete removed just the company 1 row.
        Assert.Equal("OUTRA COLIGADA", Str("SELECT STRING_AGG(DSCPOSTO, ';') FROM KPOSTO WHERE CODPOSTO=@c", code));
        // Inserting KATIVIDADE code 01 again, as a duplicate key, must not answer true.
        Assert.NotEqual("true", await PostForm(b, "KATIVIDADE", "insert", JsonSerializer.Serialize(new { CODATIVIDADE = "01", DSCATIVIDADE = "REPETIDA" }), "", JsonSerializer.Serialize(new { CODATIVIDADE = "01" })));
    }

    [Fact]
    public async Task Pranchas_are_found_by_code_and_deleted_only_with_the_delprancha_right_and_quadrotes_list_only_quadrotes()
    {
        var b = await Login();
        string code = "P" + Guid.NewGuid().ToString("N")[..8].ToUpper();
        // The key's ID is null; the generated ID is then read back by code, type and company.
        Assert.Equal("true", await PostForm(b, "ZZALTATOR405", "insert", JsonSerializer.Serialize(new { TIPO = "P", CODIGO = code, DESCRICAO = "PRANCHA DE TESTE" }), "", JsonSerializer.Serialize(new { ID = (string)null })));
        string id = Str("SELECT ID FROM ZZALTATOR405 WHERE CODIGO=@c AND TIPO='P' AND CODCOLIGADA=1", code);
        // quadrotes.aspx must not list this TIPO P row.
        Assert.DoesNotContain(code, await b.Get("quadrotes.aspx"));
        // Grants operador access to pranchas.aspx only if it has no such row yet, so reruns add no
        // duplicate. The delete right is not part of it.
        Db.Exec("INSERT INTO ZZALTATORPERMIS (RECURSO, CODUSUARIO, DATA, CONTEXTO) SELECT 'pranchas.aspx', 'operador', GETDATE(), '1' WHERE NOT EXISTS (SELECT 1 FROM ZZALTATORPERMIS WHERE RECURSO='pranchas.aspx' AND CODUSUARIO='operador')");

        // operador goes first: it must fail to delete and leave the count at 1. Only then does
        // mestre delete the row and leave 0. In the other order the row would already be gone.
        foreach (var (user, password, left) in new[] { ("operador", "operador", "1"), ("mestre", "zaltator", "0") })
        {
            var u = await Login(user, password);
            await u.Get("pranchas.aspx");
            var page = await u.PostBack("pranchas.aspx", new() { ["filtro"] = code, ["filtro2"] = "", ["btnfiltro"] = "Buscar" });
            // Filtering by the unique code must leave exactly one edit link.
            Assert.Single(Regex.Matches(page, "pranchaedit.aspx\\?id=\\d"));
            // The delete button's name is generated by the page, so it is read from the result and
            // posted along with the same filter.
            page = await u.PostBack("pranchas.aspx", new() { ["filtro"] = code, ["filtro2"] = "", [Regex.Match(page, "name=\"([^\"]*btndel)\"").Groups[1].Value] = "Excluir" });
            Assert.Equal(left == "1", page.Contains("Usuário sem permissão para excluir registros desta tabela !"));
            Assert.Equal(left, Str("SELECT COUNT(*) FROM ZZALTATOR405 WHERE ID=@c", id));
        }
    }

    [Fact]
    public async Task Customers_are_found_by_name_country_or_city_and_listed_as_customers_not_suppliers()
    {
        var b = await Login();
        string code = "C" + Guid.NewGuid().ToString("N")[..8].ToUpper();
        // PAGREC 1 makes this party one that must show in listacfo but not in listacfo2.
        Assert.Equal("true", await PostForm(b, "FCFO", "insert", JsonSerializer.Serialize(new { CODCFO = code, NOME = $"Marble {code} Ltd", PAGREC = "1", ATIVO = "1", CIDADE = "LONDRES", PAIS = "REINO UNIDO" }), "", JsonSerializer.Serialize(new { CODCFO = code })));
        await b.Get("customers.aspx");
        // Each search fills one field alone: the full code, then a lower-case part of the country,
        // then the city in lower case. Each must find the same row.
        foreach (var (nome, pais, cidade) in new[] { (code, "", ""), ("", "reino", ""), ("", "", "londres") })
            Assert.Contains($">{code}</a></td><td>Marble {code} Ltd</td>", await b.PostBack("customers.aspx", new() { ["input_nome"] = nome, ["input_pais"] = pais, ["input_cidade"] = cidade, ["btnbuscacustomer"] = "Buscar" }));
        Assert.Contains($"{{\"CODIGO\":\"{code}\",\"DESCRICAO\":\"Marble {code} Ltd\"}}", await b.Http.GetStringAsync("singledit.aspx?get=getquerysql&sql=listacfo"));
        Assert.DoesNotContain(code, await b.Http.GetStringAsync("singledit.aspx?get=getquerysql&sql=listacfo2"));
    }

    [Fact]
    public async Task Products_are_found_by_name_in_clientes_and_by_code_in_listaprod()
    {
        var b = await Login();
        await b.Get("clientes.aspx");
        // On clientes.aspx the field input_nome matches descriptions, so "lamina" finds LAMINA DE
        // TEAR and not GRANALHA.
        var page = await b.PostBack("clientes.aspx", new() { ["input_nome"] = "lamina", ["input_pais"] = "", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains("<td>09.002</td><td>LAMINA DE TEAR</td>", page);
        Assert.DoesNotContain("GRANALHA", page);
        await b.Get("listaprod.aspx");
        // On listaprod.aspx the field input_pais carries the product code 09.001.
        page = await b.PostBack("listaprod.aspx", new() { ["input_nome"] = "", ["input_pais"] = "09.001", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains("href=\"prodedit.aspx?id=9704\">9704</a></td><td>09.001</td><td>GRANALHA DE ACO</td>", page);
        Assert.DoesNotContain("LAMINA", page);
    }

    [Fact]
    public async Task Vincdef_links_a_material_to_a_defect_refuses_the_same_link_again_and_unlinks_it()
    {
        var b = await Login();
        await b.Get("vincdef.aspx");
        // Links material 971 to defect 01. The same form is posted twice to reach the duplicate
        // refusal.
        var link = new Dictionary<string, string> { ["DropDownList1"] = "971", ["DropDownList2"] = "01", ["Button1"] = "Vincular" };
        var page = await b.PostBack("vincdef.aspx", link);
        Assert.Contains("<td>GRANITO BRANCO SIENA</td><td>TRINCA</td>", page);
        page = await b.PostBack("vincdef.aspx", link);
        Assert.Contains("toastr.warning('Material/Defeito já foram vinculados !', 'Aviso');", page);
        // The unlink button of the TRINCA row is found by its generated name.
        string button = Regex.Match(page, "<td>TRINCA</td><td>\\s*<input type=\"submit\" name=\"([^\"]+)\"").Groups[1].Value;
        page = await b.PostBack("vincdef.aspx", new() { [button] = "Desvincular" });
        Assert.DoesNotContain("<td>TRINCA</td>", page);
        // The link row must be gone from ZSDVINCDEF, not only from the page.
        Assert.Equal("0", Str("SELECT COUNT(*) FROM ZSDVINCDEF WHERE CODMATERIAL=@c AND CODDEFEITO='01'", "971"));
    }

    [Fact]
    public async Task Listapar_saves_the_factory_parameters_of_the_company()
    {
        var b = await Login();
        await b.Get("listapar.aspx");
        // The finally block sets the reserve type back to NULL, so later runs start from the same
        // state even when an assertion fails.
        try
        {
            // Only the reserve transfer type is posted. The other three parameters must keep
            // 1.1.01, 2.2.01 and 1.1.02.
            var page = await b.PostBack("listapar.aspx", new() { ["reserva"] = "1.1.02", ["btnPost"] = "Gravar" });
            Assert.Equal("1.1.01;2.2.01;1.1.02;1.1.02", Str("SELECT CODTMVENTRADA+';'+CODTMVSAIDA+';'+CODTMVENTRADASUBP+';'+CODTMVTRANSFESTQRESERVA FROM KPARAMETROSFACTOR WHERE CODCOLIGADA=1 AND CODFILIAL=@c", "1"));
            // Four options must be selected: 1.1.02 twice, 1.1.01 and 2.2.01.
            Assert.Equal(4, Regex.Matches(page, "<option selected=\"selected\" value=\"1\\.1\\.0[12]\"|<option selected=\"selected\" value=\"2\\.2\\.01\"").Count);
        }
        finally { Db.Exec("UPDATE KPARAMETROSFACTOR SET CODTMVTRANSFESTQRESERVA=NULL WHERE CODCOLIGADA=1 AND CODFILIAL=1"); }
    }
}
