/*
 * Drives the cost pages through a logged-in Browser and checks both the rendered HTML and the
 * database through Db.Scalar. ConcludedOrder builds the shared fixture: it opens a new sawing
 * order, loads a block into it, generates the slabs, posts them to stock and concludes the order.
 * RegistraCusto then runs the month-end cost over that same month. Each test that needs an order
 * uses its own month of last year, so no month-end or report total picks up another test's slabs.
 * Every expected figure follows from one block of 8.352 m3 at 300 per m3, cut into 26.1 m2 of
 * slabs.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Production costs: cost templates, costap1 and its drill-downs, costap2 and RegistraCustoAcabado,
/// on sawing orders concluded in a month of last year (one month a test) with the seed's block cost of 300 per m3.</summary>
public class CostTests
{
    /// <summary>
    /// Taking last year means each test's month is always a whole month already past, whatever day
    /// the tests run.
    /// </summary>
    static readonly int Ano = DateTime.Today.Year - 1;

    /// <summary>A sawing order of the block (3 slabs of 2 cm and 2 of 3 cm) ended on the 20th of the month, its raw slabs
    /// generated and posted to stock, concluded.</summary>
    static async Task<(Browser b, string order)> ConcludedOrder(string block, int month)
    {
        var b = new Browser();
        await b.Login();
        // SerradaEdit, opened with order -1, writes the new order's number into the novaordem
        // script variable; postserrada then inserts the order under that number.
        string order = Regex.Match(await b.Get("SerradaEdit.aspx?order=-1"), "var novaordem='([^']+)'").Groups[1].Value;
        // Every step of the order (start, end, slab generation and stock entry) falls on the 20th,
        // inside the month that RegistraCusto and costap1 later query.
        string dia = $"{Ano}-{month:00}-20";
        Assert.Equal("true", await b.Service("postserrada", new()
        {
            ["campos"] = "", ["codordem"] = order, ["codcoligada"] = "1", ["tipo"] = "insert", ["user"] = "mestre", ["tear"] = "TEAR01",
            ["horimetro1"] = "100", ["horimetro2"] = "", ["dtinicio"] = dia + "T08:00", ["dtfim"] = dia + "T17:00", ["descordem"] = "Custo", ["terceirizado"] = "N"
        }));
        // url opens the order's edit page, and q is the same query string reused for cbgenerate.
        // The order number is escaped because it goes into a query string and may contain
        // characters such as '/'.
        string url = "SerradaEdit.aspx?order=" + Uri.EscapeDataString(order), q = "?order=" + Uri.EscapeDataString(order);
        await b.Get(url);
        // Searching for the block fills DropDownList4 with the matching blocks, whose option value
        // the next postback needs.
        await b.PostBack(url, new() { ["buscabloco"] = block, ["btndfd"] = "Buscar" });
        await b.PostBack(url, new()
        {
            ["DropDownList4"] = Regex.Match(b.Page, "<option value=\"(\\d+)\">" + block + " ").Groups[1].Value,
            ["qtdchapa1"] = "3", ["espchapa1"] = "0.02", ["qtdchapa2"] = "2", ["espchapa2"] = "0.03",
            ["qtdchapa3"] = "", ["espchapa3"] = "0.02", ["qtdchapa4"] = "", ["espchapa4"] = "0.02", ["Button1"] = "Adicionar bloco"
        });
        await b.Get("cbgenerate.aspx" + q);
        // The block's slabs are generated into location CB01 with the order's day as entry date,
        // then posted to stock through movestoque's Serrada entry.
        await b.PostBack("cbgenerate.aspx" + q, new() { ["DropDownList1"] = block, ["dataentrada"] = dia, ["dpLocal"] = "CB01", ["btngera"] = "Gerar chapas" });
        await b.Get("movestoque.aspx?service=in&source=Serrada&order=" + Uri.EscapeDataString(order));
        await b.PostBack("movestoque.aspx?service=in&source=Serrada&order=" + Uri.EscapeDataString(order), new() { ["dataentrada"] = dia, ["btnentraestoque"] = "Efetivar Entrada" });
        await b.Get(url);
        // Posting status 3 with Concluir must leave KORDEM at status 5, which the assertion takes
        // as proof that the order closed.
        await b.PostBack(url, new() { ["status"] = "3", ["btnconcluir"] = "Concluir" });
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", ("@o", order))));
        return (b, order);
    }

    /// <summary>
    /// Runs RegistraCustoAcabado for the given month of Ano and returns the answering page, which
    /// carries the toastr messages the tests check.
    /// </summary>
    static async Task<string> RegistraCusto(Browser b, int month)
    {
        await b.Get("RegistraCustoAcabado.aspx");
        return await b.PostBack("RegistraCustoAcabado.aspx", new() { ["mes"] = month.ToString(), ["ano"] = Ano.ToString(), ["btndf"] = "Registrar custo" });
    }

    [Fact]
    public async Task A_template_with_two_items_is_made_and_edited()
    {
        var b = new Browser();
        await b.Login();
        // The code is T plus eight hex digits, new on every run, so a run never reuses an earlier
        // template.
        string id = "T" + Guid.NewGuid().ToString("N")[..8];
        // Opening the edit page with an unknown id echoes that id back as codigotabela, the code
        // the items below are saved under.
        Assert.Contains("var codigotabela='" + id + "';", await b.Get("tablecostedit.aspx?id=" + id));
        // Each item is inserted through postform into ZZALTATOR101B, keyed by template code and
        // item number.
        foreach (var (item, descricao, valor) in new[] { ("1", "ENERGIA", "1000"), ("2", "DEPRECIACAO", "500") })
            Assert.Equal("true", await b.Service("postform", new()
            {
                ["fields"] = JsonSerializer.Serialize(new { CODIGOTABELA = id, ITEM = int.Parse(item), DESCRICAO = descricao, SENTENCA = "", VALOR = int.Parse(valor) }), ["values"] = "",
                ["key"] = JsonSerializer.Serialize(new { CODIGOTABELA = id, ITEM = int.Parse(item) }), ["table"] = "ZZALTATOR101B", ["type"] = "insert", ["codcoligada"] = ""
            }));
        // The update posts only the changed columns, keyed by the same pair. Item 2 goes from 500
        // to 750, so the template totals 1000 + 750 = 1750.
        Assert.Equal("true", await b.Service("postform", new()
        {
            ["fields"] = JsonSerializer.Serialize(new { DESCRICAO = "DEPRECIACAO DOS TEARES", SENTENCA = "", VALOR = 750 }), ["values"] = "",
            ["key"] = JsonSerializer.Serialize(new { CODIGOTABELA = id, ITEM = 2 }), ["table"] = "ZZALTATOR101B", ["type"] = "update", ["codcoligada"] = ""
        }));

        Assert.Equal(1750m, Db.Scalar("SELECT SUM(VALOR) FROM ZZALTATOR101B WHERE CODIGOTABELA=@t", ("@t", id)));
        // The list page shows the template with its item count, 2, and its 1750.00 total; the edit
        // page then shows the new description.
        Assert.Contains($"<a href='tablecostedit.aspx?id={id}'>{id}</a></td><td>2</td><td>1750.00</td>", await b.Get("tablecost.aspx"));
        Assert.Contains("value='DEPRECIACAO DOS TEARES'", await b.Get("tablecostedit.aspx?id=" + id));
    }

    [Fact]
    public async Task Costap1_shows_the_months_sawing_by_material_and_opens_its_drill_downs()
    {
        // Month 1 belongs to this test alone.
        var (b, order) = await ConcludedOrder("9701", 1);
        await b.Get("costap1.aspx");
        var page = await b.PostBack("costap1.aspx", new() { ["ano"] = Ano.ToString(), ["mes"] = "1", ["dpTemplate"] = "SERRARIA", ["btngerar"] = "Gerar" });
        string detcost = $"detcost.aspx?ano={Ano}&mes=1&material=GRANITO+BRANCO+SIENA";
        Assert.Contains($"<a target=\"_blank\" href='{detcost}'>GRANITO BRANCO SIENA</a>", page);
        // The material row shows 1, then the block's 8.3520 m3, its 5 slabs and their 26.1 m2.
        Assert.Contains("</td><td>1</td><td>8.3520</td><td>5</td><td>26.1000</td>", page);
        Assert.Contains("<td>ENERGIA</td><td>1500.00</td>", page);
        // 4000 is the SERRARIA template's total, with its ENERGIA item at 1500. Spread over 26.1
        // m2 it gives 4000 / 26.1 = 153.257, shown as 153.26.
        Assert.Matches("<td>TOTAL \\*\\*\\*\\*\\*</td><td>4000.00</td>", page);
        Assert.Matches("<td>4000.00</td><td>153.26</td>", page);

        page = await b.Get(detcost);
        // HttpUtility.UrlEncode is used because the assertion compares the link exactly as detcost
        // writes it.
        string slabs = $"detcostslabs.aspx?ordem={System.Web.HttpUtility.UrlEncode(order)}&bloco=9701";
        Assert.Contains($"<td>{order}</td><td><a href='{slabs}'>9701</a></td>", page);
        // The slab drill-down lists five slabs numbered 9701.0 followed by a digit.
        Assert.Equal(5, Regex.Matches(await b.Get(slabs), "<td>9701\\.0\\d</td>").Count);
        Assert.Contains($">{order}</a></td><td>1</td>", await b.Get($"costap3.aspx?ano={Ano}&mes=1"));
    }

    [Fact]
    public async Task Costap1_generates_a_second_time()
    {
        var b = new Browser();
        await b.Login();
        await b.Get("costap1.aspx");
        // Costap1 is posted twice in one session with only the template chosen, and the second
        // answer must still show the template's 4000 total.
        await b.PostBack("costap1.aspx", new() { ["dpTemplate"] = "SERRARIA", ["btngerar"] = "Gerar" });
        Assert.Contains("<td>TOTAL *****</td><td>4000.00</td>", await b.PostBack("costap1.aspx", new() { ["dpTemplate"] = "SERRARIA", ["btngerar"] = "Gerar" }));
    }

    [Fact]
    public async Task Month_end_cost_writes_the_blocks_cost_and_the_ERP_costs_the_entries_again()
    {
        // This test uses month 2, so RegistraCusto sees only this order's entries.
        var (b, order) = await ConcludedOrder("9701", 2);
        var page = await RegistraCusto(b, 2);
        Assert.Contains("toastr.info('Processo finalizado !')", page);
        // Setting the barra2 progress bar to full width shows that the run went through to the
        // end.
        Assert.Contains("$('#barra2').css('width','100%');", page);

        // the cost of the block is the last average cost up to the end of the month, not a later one
        Assert.Equal(300m, Db.Scalar("SELECT CUSTOMP FROM KATVORDEMMP WHERE CODORDEM=@o AND IDPRODUTO=9701", ("@o", order)));
        // 8.352 m3 at 300 over the 26.1 m2 of slabs that came in
        var idmov = Db.Scalar("SELECT TOP 1 IDMOV FROM KMOVESTOQUE WHERE CODORDEM=@o AND QTDE<0", ("@o", order));
        // 8.352 × 300 = 2505.60, and 2505.60 / 26.1 = 96. So the item's unit price and each of the
        // five slabs' CUSTOPRODUCAO must be exactly 96.
        Assert.Equal(96m, Db.Scalar("SELECT MAX(PRECOUNITARIO) FROM TITMMOV WHERE CODCOLIGADA=1 AND IDMOV=" + idmov));
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o AND CUSTOPRODUCAO=96", ("@o", order))));
    }

    [Fact]
    public async Task Month_end_cost_for_a_month_without_entries_says_so()
    {
        var b = new Browser();
        await b.Login();
        // No test posts entries in month 6, so the run warns that nothing was updated.
        Assert.Contains("toastr.warning('Não foram Encontrados Movimentos de Entrada para o período selecionado.<br>Nenhum item foi atualizado.')", await RegistraCusto(b, 6));
    }

    [Fact]
    public async Task Costap2_shows_a_blocks_slabs_with_their_cost()
    {
        // Block 9741 and month 3 keep this order apart from the other tests'.
        var (b, order) = await ConcludedOrder("9741", 3);
        await RegistraCusto(b, 3);
        await b.Get("costap2.aspx");
        var page = await b.PostBack("costap2.aspx", new() { ["numerobloco"] = "9741", ["btngerar"] = "Buscar" });
        // Each of the five slabs is 26.1 / 5 = 5.22 m2, so the three 2 cm slabs make 15.66 m2 and
        // the two 3 cm slabs make 10.44 m2, all at 96 per m2.
        Assert.Contains($"<td>CHAPA BRUTA GRANITO BRANCO SIENA 2CM</td><td>{order}</td><td>3</td><td>15.6600</td><td>96.00</td>", page);
        Assert.Contains($"<td>CHAPA BRUTA GRANITO BRANCO SIENA 3CM</td><td>{order}</td><td>2</td><td>10.4400</td><td>96.00</td>", page);
        // The block's row repeats the order, month 3, the year and the material, then shows 8.352
        // m3 × 300 = 2,505.60 with a thousands separator.
        Assert.Contains($"<td>{order}</td><td>3</td><td>{Ano}</td><td>GRANITO BRANCO SIENA</td><td>8.3520</td><td>5</td><td>26.1000</td><td>2,505.60</td>", page);
    }
}
