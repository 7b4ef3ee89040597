/*
 * Drives the lot pages and services end to end through a logged-in Browser and checks the results
 * directly in the database with Db.Scalar and Db.Exec. Each test creates its own lots through
 * NewLotes, using a random block number from Novo, so tests don't run into each other or into seed
 * rows. IdLote then turns a lot's RG into the IDLOTE that URLs and services take. Tests that touch
 * company 2, the session's company or shared rows restore them in finally blocks, so later tests
 * start from the seed state.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Lots: newlotes, loteedit/loteeditbloco with webservices postlote, ChangeMultiBlocos and singledit
/// multiblocos, the pickers, localiza/localizaedit. Each test enters its own lots through newlotes.</summary>
public class LoteTests
{
    /// <summary>
    /// Returns a new Browser logged in with Login's defaults, the user the tests expect as mestre
    /// or MESTRE in logged columns.
    /// </summary>
    static async Task<Browser> Mestre()
    {
        var b = new Browser();
        await b.Login();
        return b;
    }

    /// <summary>
    /// The number is drawn from 100000..999999, so the result is always the prefix followed by
    /// exactly six digits.
    /// </summary>
    static string Novo(string prefixo) => prefixo + Random.Shared.Next(100000, 999999);

    /// <summary>Enters lots through newlotes as a user does: a block of product 901, or slabs of product 9702 (2 cm).</summary>
    static async Task<string> NewLotes(Browser b, string bloco, string produto, string qtd, string comp, string alt, string larg, string total)
    {
        // Loads the form before posting it; every PostBack in these tests follows a Get or
        // PostBack of the same page.
        await b.Get("newlotes.aspx");
        // Gross and net measures get the same values. For slabs the width stays empty and the
        // total is length × height, e.g. 2.9 × 1.8 = 5.22. The returned page carries any warning,
        // which the empty-measure test reads.
        return await b.PostBack("newlotes.aspx", new()
        {
            ["produto"] = produto, ["statuslote"] = "1", ["bloco"] = bloco, ["sequenciallotes"] = "1", ["qtdund"] = qtd,
            ["padrao1"] = "CL", ["padrao2"] = "", ["padrao3"] = "", ["frentematerial"] = "F1", ["dpLocal"] = "P1",
            ["compbruto"] = comp, ["altbruta"] = alt, ["largbruta"] = larg, ["totalbruto"] = total,
            ["compliq"] = comp, ["altliq"] = alt, ["largliq"] = larg, ["totaliq"] = total, ["btngerar"] = "Gerar lotes"
        });
    }

    /// <summary>
    /// Only company 1 rows are matched.
    /// </summary>
    static int IdLote(string rg) => Convert.ToInt32(Db.Scalar("SELECT IDLOTE FROM ZLOTEPRDCOMPL WHERE RGLOTE=@r AND CODCOLIGADA=1", ("@r", rg)));

    [Fact]
    public async Task Newlotes_enters_a_block_found_in_blocks_and_in_another_try_three_numbered_slabs()
    {
        var b = await Mestre();
        string bloco = Novo("B");
        // A block of product 901, 3,1 × 2 × 1.5 = 9,3. A comma and a dot are both accepted as
        // decimal marks, as the listed 3.1000 and 1.5000 show.
        await NewLotes(b, bloco, "901", "1", "3,1", "2", "1.5", "9,3");
        await b.Get("blocks.aspx");
        // Filters by block number alone, leaving the material box empty.
        var page = await b.PostBack("blocks.aspx", new() { ["input_num_bloco"] = bloco, ["input_material"] = "", ["btnfiltro"] = "Buscar" });
        Assert.Contains("<td>" + bloco + "</td><td>GRANITO BRANCO DALLAS</td>", page);
        // The block list shows the measures with four decimals.
        Assert.Contains("<td>3.1000</td><td>2.0000</td><td>1.5000</td><td>9.3000</td>", page);

        // Three slabs of product 9702 under the same block number. No thickness is posted, yet the
        // query expects 0.0200 and TIPOPRD 2 on every slab row.
        await NewLotes(b, bloco, "9702", "3", "2.9", "1.8", "", "5.22");
        // RGLOTE LIKE @b+'.%' keeps the block's own row, whose RG is the bare number, out of the
        // count of three.
        Assert.Equal("3;2;0.0200", Db.Scalar("SELECT CAST(COUNT(*) AS VARCHAR)+';'+CAST(MAX(TIPOPRD) AS VARCHAR)+';'+CAST(MAX(ESPESSURALIQUIDA) AS VARCHAR) FROM ZLOTEPRDCOMPL WHERE NUMBLORIGEM=@b AND RGLOTE LIKE @b+'.%'", ("@b", bloco)));
        page = await b.Get("newlotes.aspx");
        // Slabs are numbered with a two-digit sequence from .01, and each one is linked to
        // loteedit by its id.
        foreach (var n in new[] { ".01", ".02", ".03" })
            Assert.Matches("loteedit.aspx\\?idlote=\\d+&colig=1'>" + bloco + n + "</a>", page);
        // The last slab also carries the CL pattern, which was posted once for the whole batch.
        Assert.Equal("CL", Db.Scalar("SELECT PADRAO1 FROM TLOTEPRDCOMPL WHERE IDLOTE=@i AND CODCOLIGADA=1", ("@i", IdLote(bloco + ".03"))));
    }

    [Fact]
    public async Task Loteedit_saves_measures_location_and_status_and_its_log_shows_old_and_new_values()
    {
        var b = await Mestre();
        string bloco = Novo("C");
        await NewLotes(b, bloco, "9702", "1", "2.9", "1.8", "", "5.22");
        // A single slab is entered, so its RG ends in .01.
        int id = IdLote(bloco + ".01");
        string url = "loteedit.aspx?idlote=" + id + "&colig=1";
        // The edit page embeds the lot id as the script variable chave, which shows the URL opened
        // the intended lot.
        Assert.Contains("var chave = '" + id + "'", await b.Get(url));
        // P2, the location the lot is moved to below, is listed with its description.
        Assert.Matches(">P2</a>\\s*</td><td>PATIO 2</td>", await b.Get("listaloc.aspx"));

        // postlote takes ZLOTEPRDCOMPL columns in campos and TLOTEPRDCOMPL columns in camposcompl,
        // both as JSON objects. The apostrophe in PARECERTEC is checked unaltered in the log at
        // the end.
        Assert.Equal("true", await b.Service("postlote", new()
        {
            ["campos"] = JsonSerializer.Serialize(new { COMPRIMENTOLIQUIDO = "2.75", ALTURALIQUIDA = "1.8", ESPESSURALIQUIDA = "0.02", CODLOCALIZACAO = "P2", PARECERTEC = "cor d'uniforme" }), ["camposcompl"] = JsonSerializer.Serialize(new { TRATMAT = "RES" }),
            ["idlote"] = id.ToString(), ["codcoligada"] = "1", ["user"] = "MESTRE"
        }));
        // singledit with get=postlote writes the JSON in campos to the table named in tabela,
        // keyed by the JSON in key. Its answer here is an empty JSON array.
        Assert.Equal("[]", await b.Http.GetStringAsync("singledit.aspx?get=postlote&tabela=TLOTEPRD&campos=" + Uri.EscapeDataString("{\"IDSTATUS\":\"2\"}") + "&key=" + Uri.EscapeDataString(JsonSerializer.Serialize(new { IDLOTE = id, CODCOLIGADA = 1 }))));

        // The net quantity follows the new length: 2.75 × 1.8 = 4.95, stored as 4.9500. IDSTATUS 2
        // comes from the singledit call.
        Assert.Equal("4.9500;2", Db.Scalar("SELECT CAST(Z.QUANTIDADELIQUIDA AS VARCHAR)+';'+CAST(T.IDSTATUS AS VARCHAR) FROM ZLOTEPRDCOMPL Z JOIN TLOTEPRD T ON T.IDLOTE=Z.IDLOTE AND T.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.IDLOTE=@i AND Z.CODCOLIGADA=1", ("@i", id)));
        var page = await b.Get(url);
        // The log lists table, field, old value and new value, and an empty old value shows as
        // &nbsp;. ESPESSURALIQUIDA was posted unchanged at 0.02, so it must not appear in the log
        // at all.
        Assert.Contains("<td>ZLOTEPRDCOMPL.S</td><td>COMPRIMENTOLIQUIDO</td><td>2.9000</td><td>2.7500</td>", page);
        Assert.Contains("<td>ZLOTEPRDCOMPL.S</td><td>CODLOCALIZACAO</td><td>P1</td><td>P2</td>", page);
        Assert.Contains("<td>TLOTEPRDCOMPL.S</td><td>TRATMAT</td><td>&nbsp;</td><td>RES</td>", page);
        Assert.DoesNotContain("ESPESSURALIQUIDA", page);
        // The logged value keeps the apostrophe as posted.
        Assert.Equal("cor d'uniforme", Db.Scalar("SELECT VALORATUAL FROM ZLOGLOTEPRD WHERE IDLOTE=@i AND CAMPO='PARECERTEC'", ("@i", id)));
    }

    [Fact]
    public async Task Loteeditbloco_lists_the_block_movements_of_the_sessions_company_and_loteedit_is_refused_to_a_user_without_the_page()
    {
        var b = await Mestre();
        // Lot 901 is a seed block, and its movement 000902 of type 2.2.01 belongs to company 1.
        var page = await b.Get("loteeditbloco.aspx?idlote=901&colig=1");
        Assert.Contains("<td>901</td>", page);
        Assert.Contains("<td>000902</td><td>2.2.01</td>", page);

        var operador = new Browser();
        await operador.Login("operador", "operador");
        // The refusal text is the whole response body.
        Assert.Equal("Usuário sem permissão para acessar este recurso !", await operador.Get("loteedit.aspx?idlote=901&colig=1"));
        try
        {
            // Switches the session to company 2. The same URL, still with colig=1, must then hide
            // company 1's movement, so the list follows the session's company.
            await b.Get("Default.aspx?colig=2&codfilial=1");
            Assert.DoesNotContain("<td>000902</td>", await b.Get("loteeditbloco.aspx?idlote=901&colig=1"));
        }
        finally
        {
            // Runs even when an assertion fails, so the session ends on company 1 as it began.
            await b.Get("Default.aspx?colig=1&codfilial=1");
        }
    }

    [Fact]
    public async Task Newlotes_with_a_measure_left_empty_enters_no_part_of_the_slabs()
    {
        var b = await Mestre();
        string bloco = Novo("V");
        // The empty length makes newlotes warn through toastr.
        Assert.Contains("toastr.warning(", await NewLotes(b, bloco, "9702", "2", "", "1.8", "", "5.22"));
        // Neither table may hold any part of the two slabs: TLOTEPRD is matched by NUMLOTE and
        // TLOTEPRDCOMPL by RGPURO. A row written to only one of the two tables would fail one of
        // these counts.
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TLOTEPRD WHERE NUMLOTE LIKE @b", ("@b", bloco + ".%"))));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TLOTEPRDCOMPL WHERE RGPURO LIKE @b", ("@b", bloco + "%"))));
    }

    [Fact]
    public async Task ChangeMultiBlocos_changes_two_blocks_at_once_and_logs_each_change()
    {
        var b = await Mestre();
        string b1 = Novo("M"), b2 = Novo("M");
        // Both blocks get the same measures, 3 × 2 × 1.5 = 9.
        await NewLotes(b, b1, "901", "1", "3", "2", "1.5", "9");
        await NewLotes(b, b2, "901", "1", "3", "2", "1.5", "9");
        int id1 = IdLote(b1), id2 = IdLote(b2);
        // invblock offers each block as a row whose value is 'IDLOTE,CODCOLIGADA', and seed block
        // 901 of company 1 is among them.
        Assert.Contains("class=\"sel\" value='901,1'", await b.Get("invblock.aspx"));
        // a block of company 2, listed when invblock's Coligada box selects it
        Db.Exec("INSERT INTO ZLOTEPRDCOMPL (CODCOLIGADA, IDLOTE, IDPRD, RGLOTE, NUMBLORIGEM, DESCRICAOLOTE, CODLOCALIZACAO) VALUES (2, @i, 901, @r, @r, 'BLOCO - GRANITO BRANCO DALLAS', 'P1')", ("@i", id1), ("@r", b1));
        // A matching TLOTEPRD row for company 2 lets the joined queries below find id1 under both
        // companies.
        Db.Exec("INSERT INTO TLOTEPRD (CODCOLIGADA, IDLOTE, IDPRD, IDSTATUS) VALUES (2, @i, 901, 1)", ("@i", id1));
        try
        {
            // Filtering on Coligada 2 must offer id1 as 'id1,2', the same pair form that
            // ChangeMultiBlocos takes.
            Assert.Contains("class=\"sel\" value='" + id1 + ",2'", await b.PostBack("invblock.aspx", new() { ["input_coligada"] = "2", ["input_num_bloco"] = b1, ["input_material"] = "", ["btnfiltro"] = "Buscar" }));
            // lotes is a ';'-separated list of 'IDLOTE,CODCOLIGADA' pairs. id1 appears once per
            // company, and each pair must be changed on its own. The JSON null in camposzlote
            // clears CODLOCALIZACAO.
            Assert.Equal("true", await b.Service("ChangeMultiBlocos", new()
            {
                ["lotes"] = id1 + ",1;" + id2 + ",1;" + id1 + ",2",
                ["camposzlote"] = "{\"CODCLASSIFICACAO\":\"B\",\"CODLOCALIZACAO\":null}", ["campostlote"] = "{\"IDSTATUS\":\"2\"}", ["camposcompl"] = ""
            }));
            foreach (var (id, coligada) in new[] { (id1, 1), (id2, 1), (id1, 2) })
            {
                // COALESCE turns the cleared location into '', so the expected row is class B, no
                // location, status 2.
                Assert.Equal("B;;2", Db.Scalar("SELECT Z.CODCLASSIFICACAO+';'+COALESCE(Z.CODLOCALIZACAO,'')+';'+CAST(T.IDSTATUS AS VARCHAR) FROM ZLOTEPRDCOMPL Z JOIN TLOTEPRD T ON T.IDLOTE=Z.IDLOTE AND T.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.IDLOTE=@i AND Z.CODCOLIGADA=@c", ("@i", id), ("@c", coligada)));
                // The old location, P1, must reach the log before being cleared.
                Assert.Equal("P1", Db.Scalar("SELECT TOP 1 VALORANTERIOR FROM ZLOGLOTEPRD WHERE IDLOTE=@i AND CODCOLIGADA=@c AND CAMPO='CODLOCALIZACAO'", ("@i", id), ("@c", coligada)));
                // each change is logged once
                Assert.Equal("1;2", Db.Scalar("SELECT CAST(COUNT(*) AS VARCHAR)+';'+MAX(VALORATUAL) FROM ZLOGLOTEPRD WHERE IDLOTE=@i AND CODCOLIGADA=@c AND CAMPO='IDSTATUS' AND TABELA='TLOTEPRD.S'", ("@i", id), ("@c", coligada)));
            }
        }
        finally
        {
            // Deletes only the company 2 rows this test inserted, along with their logs; the
            // company 1 blocks stay.
            foreach (var tabela in new[] { "ZLOTEPRDCOMPL", "TLOTEPRD", "ZLOGLOTEPRD" })
                Db.Exec("DELETE FROM " + tabela + " WHERE CODCOLIGADA=2 AND IDLOTE=@i", ("@i", id1));
        }
    }

    [Fact]
    public async Task Multiblocos_runs_its_statement_only_with_the_token()
    {
        var b = await Mestre();
        string bloco = Novo("T");
        await NewLotes(b, bloco, "901", "1", "3", "2", "1.5", "9");
        // The statement name and its parameters travel in the query string: sql carries
        // localizacaoblocos, and the pairs after it set the location and the lot id.
        string sql = "localizacaoblocos&codlocalizacao=P2&vidlote=" + IdLote(bloco);
        // A wrong token is answered with this text, and the lot keeps P1.
        Assert.Equal("Acesso Inválido - Token", await b.Http.GetStringAsync("singledit.aspx?get=multiblocos&token=x&sql=" + sql));
        Assert.Equal("P1", Db.Scalar("SELECT CODLOCALIZACAO FROM ZLOTEPRDCOMPL WHERE RGLOTE=@r", ("@r", bloco)));
        // With the expected token the statement runs and answers a JSON string, and the lot then
        // holds P2 with the session's user as ULTIMOUSUARIO.
        Assert.Equal("\"retorno:ok\"", await b.Http.GetStringAsync("singledit.aspx?get=multiblocos&token=YOUR_ACCESS_TOKEN&sql=" + sql));
        Assert.Equal("P2;mestre", Db.Scalar("SELECT CODLOCALIZACAO+';'+ULTIMOUSUARIO FROM ZLOTEPRDCOMPL WHERE RGLOTE=@r", ("@r", bloco)));
    }

    [Fact]
    public async Task Listafrentes_shows_a_material_linked_to_a_front_through_VincMatFrente()
    {
        var b = await Mestre();
        // Before the link exists, this material is not listed against any front.
        Assert.DoesNotContain("<td>GRANITO PRETO SAO GABRIEL</td>", await b.Get("listafrentes.aspx"));
        try
        {
            // VincMatFrente links material 002 to front F2 and answers 1.
            Assert.Equal("1", await b.Http.GetStringAsync("singledit.aspx?get=VincMatFrente&codfrente=F2&codtbfat=002"));
            Assert.Matches("F2</a>\\s*</td><td>FRENTE SUL</td><td>GRANITO PRETO SAO GABRIEL</td>", await b.Get("listafrentes.aspx"));
        }
        finally
        {
            // Removes the link so the first assertion holds again on the next run.
            Db.Exec("DELETE FROM ZFRENTEMATERIALITM WHERE CODFRENTE='F2' AND CODTBFAT='002'");
        }
    }

    [Fact]
    public async Task Localizaedit_adds_a_location_found_by_localiza_and_renames_it()
    {
        var b = await Mestre();
        string cod = Novo("L");
        // postform writes the columns in fields to the named table, keyed by key, with type
        // choosing insert or update. An empty codcoligada still leaves the row under company 1, as
        // the last query shows.
        Assert.Equal("true", await b.Service("postform", new()
        {
            ["fields"] = JsonSerializer.Serialize(new { CODLOCALIZACAO = cod, DESCRICAO = "QUADRA " + cod }), ["values"] = "", ["key"] = JsonSerializer.Serialize(new { CODLOCALIZACAO = cod }),
            ["table"] = "ZLOCALIZACAO", ["type"] = "insert", ["codcoligada"] = ""
        }));
        await b.Get("localiza.aspx");
        // localiza searches for the code through the input_pedido box, and a hit links to
        // localizaedit with the code.
        var page = await b.PostBack("localiza.aspx", new() { ["input_pedido"] = cod, ["input_data"] = "", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains("<a href='localizaedit.aspx?codigo=" + cod + "'>" + cod + "</a>", page);
        // The update sends only DESCRICAO, and the key picks the row.
        Assert.Equal("true", await b.Service("postform", new()
        {
            ["fields"] = JsonSerializer.Serialize(new { DESCRICAO = "DEPOSITO D'AGUA" }), ["values"] = "", ["key"] = JsonSerializer.Serialize(new { CODLOCALIZACAO = cod }), ["table"] = "ZLOCALIZACAO", ["type"] = "update", ["codcoligada"] = ""
        }));
        // The new description keeps its apostrophe.
        Assert.Equal("1;DEPOSITO D'AGUA", Db.Scalar("SELECT CAST(CODCOLIGADA AS VARCHAR)+';'+DESCRICAO FROM ZLOCALIZACAO WHERE CODLOCALIZACAO=@c", ("@c", cod)));
    }
}
