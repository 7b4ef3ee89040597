/*
 * Exercises gang-saw cutting orders from creation through to stock. NewOrder saves an order
 * through postserrada under the number the edit page proposes, AddBlock attaches a seed block with
 * its slab counts, and OrderWithSlabs goes on to generate the raw slabs on cbgenerate. Tests then
 * record consumption, labour and stops, change status, write off and enter stock, make the
 * transfer movement and print labels, checking the ERP tables through Db. Each PostBack relies on
 * the page the Browser loaded just before it.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Gang-saw cutting orders: SerradaEdit, cbgenerate, movestoque and serradalabel, on the seed's blocks 9701/9702.</summary>
public class SerradaTests
{
    static async Task<(Browser b, string order)> NewOrder()
    {
        var b = new Browser();
        await b.Login();
        var page = await b.Get("SerradaEdit.aspx?order=-1");
        // The page proposes the next order number in the script variable novaordem: six digits, a
        // slash and two digits, as the first test asserts.
        string order = Regex.Match(page, "var novaordem='([^']+)'").Groups[1].Value;
        // Inserts the order on TEAR01 with a start reading of 100; the empty campos and dtfim are
        // accepted.
        Assert.Equal("true", await b.Service("postserrada", new()
        {
            ["campos"] = "", ["codordem"] = order, ["codcoligada"] = "1", ["tipo"] = "insert", ["user"] = "mestre", ["tear"] = "TEAR01",
            ["horimetro1"] = "100", ["horimetro2"] = "", ["dtinicio"] = "2026-12-13T08:00", ["dtfim"] = "", ["descordem"] = "Teste", ["terceirizado"] = "N"
        }));
        // Reloads the saved order so b.Page holds its form for the next PostBack.
        await b.Get(Url(order));
        return (b, order);
    }

    /// <summary>
    /// The slash in the order number is escaped as %2F in the query.
    /// </summary>
    static string Url(string order) => "SerradaEdit.aspx?order=" + Uri.EscapeDataString(order);

    static async Task AddBlock(Browser b, string order, string rg, string slabs2cm, string slabs3cm)
    {
        // The search fills DropDownList4 with matching lots. The next post picks the option whose
        // text starts with the RG followed by a space, so 9701 doesn't also match a longer number
        // such as 97010.
        await b.PostBack(Url(order), new() { ["buscabloco"] = rg, ["btndfd"] = "Buscar" });
        await b.PostBack(Url(order), new()
        {
            ["DropDownList4"] = Regex.Match(b.Page, "<option value=\"(\\d+)\">" + rg + " ").Groups[1].Value,
            ["qtdchapa1"] = slabs2cm, ["espchapa1"] = "0.02", ["qtdchapa2"] = slabs3cm, ["espchapa2"] = "0.03",
            ["qtdchapa3"] = "", ["espchapa3"] = "0.02", ["qtdchapa4"] = "", ["espchapa4"] = "0.02", ["Button1"] = "Adicionar bloco"
        });
    }

    /// <summary>An order with block 9701 (3 slabs of 2 cm, 2 of 3 cm) whose raw slabs were generated, entering stock on 2026-12-13.</summary>
    static async Task<(Browser b, string order)> OrderWithSlabs()
    {
        // Five slabs in all, three of 2 cm and two of 3 cm, numbered 9701.01 to 9701.05 in that
        // order, so the last two are the 3 cm ones.
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9701", "3", "2");
        string url = "cbgenerate.aspx?order=" + Uri.EscapeDataString(order);
        await b.Get(url);
        // The generated slabs are placed in location CB01.
        await b.PostBack(url, new() { ["DropDownList1"] = "9701", ["dataentrada"] = "2026-12-13", ["dpLocal"] = "CB01", ["btngera"] = "Gerar chapas" });
        return (b, order);
    }

    static int Count(string sql, string order) => Convert.ToInt32(Db.Scalar(sql, ("@o", order)));

    [Fact]
    public async Task A_new_order_is_saved_with_the_number_the_page_gives()
    {
        var (b, order) = await NewOrder();
        Assert.Matches(@"^\d{6}/\d{2}$", order);
        // A new order has purpose SERRADA, status 0 and the chosen tear.
        Assert.Equal("SERRADA;0;TEAR01", Db.Scalar("SELECT FINALIDADE+';'+CAST(STATUS AS VARCHAR)+';'+CODEQUIPAMENTO FROM KORDEM WHERE CODORDEM=@o", ("@o", order)));
        Assert.Contains("<span id=\"numordem\">", b.Page);
    }

    [Fact]
    public async Task Two_blocks_are_added_with_their_slab_counts_and_one_is_removed_while_the_order_is_new()
    {
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9701", "10", "5");
        await AddBlock(b, order, "9702", "8", "0");
        // Slab counts are stored per block in ZKITEMMP. Each block also gets a KATVORDEMMP row
        // with its IDLOTE, and an added lot takes IDSTATUS 2.
        Assert.Equal("10;5", Db.Scalar("SELECT CAST(QTDCHAPA1 AS VARCHAR)+';'+CAST(QTDCHAPA2 AS VARCHAR) FROM ZKITEMMP WHERE CODORDEM=@o AND IDLOTE=9701", ("@o", order)));
        Assert.Equal(2, Count("SELECT COUNT(*) FROM KATVORDEMMP WHERE CODORDEM=@o AND IDLOTE IS NOT NULL", order));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT IDSTATUS FROM TLOTEPRD WHERE IDLOTE=9702")));

        // The second remove button on the page belongs to the second block, 9702.
        string remove = Regex.Matches(b.Page, "name=\"([^\"]*btnremovebloco)\"")[1].Groups[1].Value;
        await b.PostBack(Url(order), new() { [remove] = "Remover" });
        Assert.Equal("9701", Db.Scalar("SELECT CAST(IDLOTE AS VARCHAR) FROM ZKITEMMP WHERE CODORDEM=@o", ("@o", order)));
        Assert.Equal(0, Count("SELECT COUNT(*) FROM KATVORDEMMP WHERE CODORDEM=@o AND IDLOTE=9702", order));
        // The removal deletes the block's KATVORDEMMP row and sets the lot back to status 1.
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT IDSTATUS FROM TLOTEPRD WHERE IDLOTE=9702")));
    }

    [Fact]
    public async Task A_block_of_an_order_in_apontamento_keeps_its_consumption_when_its_removal_is_refused()
    {
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9702", "4", "0");
        // Recording a consumption moves the order out of CRIADA, so the removal below is refused
        // and both rows stay.
        await b.PostBack(Url(order), new() { ["DropDownList1"] = "9704", ["qtdconsumo"] = "12,5", ["btnconfmodalconsumo"] = "Apontar" });
        var page = await b.PostBack(Url(order), new() { [Regex.Match(b.Page, "name=\"([^\"]*btnremovebloco)\"").Groups[1].Value] = "Remover" });
        Assert.Contains("Blocos só podem ser removidos de Serradas com status CRIADA !", page);
        Assert.Equal(1, Count("SELECT COUNT(*) FROM ZKITEMMP WHERE CODORDEM=@o AND IDLOTE=9702", order));
        Assert.Equal(1, Count("SELECT COUNT(*) FROM KATVORDEMMP WHERE CODORDEM=@o AND IDLOTE=9702", order));
    }

    [Fact]
    public async Task The_order_pages_answer_a_session_without_login_and_movedit_shows_an_order_without_rows()
    {
        var anonymous = new Browser();
        // Without a login these pages must answer with something other than a server error.
        Assert.NotEqual(System.Net.HttpStatusCode.InternalServerError, (await anonymous.Http.GetAsync(Url("000001/26"))).StatusCode);
        Assert.NotEqual(System.Net.HttpStatusCode.InternalServerError, (await anonymous.Http.GetAsync("movedit.aspx?order=000001%2F26")).StatusCode);
        var (b, order) = await NewOrder();
        // A fresh order has no movement rows, yet the table head is still drawn.
        Assert.Contains("<thead>", await b.Get("movedit.aspx?order=" + Uri.EscapeDataString(order)));
    }

    [Fact]
    public async Task A_consumable_a_labour_entry_and_a_stop_are_recorded()
    {
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9702", "4", "0");
        // The quantity uses a decimal comma, and 12,5 is stored as 12.5.
        await b.PostBack(Url(order), new() { ["DropDownList1"] = "9704", ["qtdconsumo"] = "12,5", ["btnconfmodalconsumo"] = "Apontar" });
        // A four-hour labour entry for MO01.
        await b.PostBack(Url(order), new() { ["DropDownList2"] = "MO01", ["modaldthrinicio"] = "2026-12-13T08:00", ["modaldthrfinal"] = "2026-12-13T12:00", ["Button3"] = "Apontar" });
        // A half-hour stop with reason 01 and a note.
        var page = await b.PostBack(Url(order), new()
        {
            ["DropDownList3"] = "01", ["dthrparadainicio"] = "2026-12-13T09:00", ["dthrparadafim"] = "2026-12-13T09:30", ["observacaoparada"] = "troca", ["Button4"] = "Apontar"
        });
        Assert.Equal(12.5m, Db.Scalar("SELECT QUANTIDADE FROM KATVORDEMMP WHERE CODORDEM=@o AND IDPRODUTO=9704", ("@o", order)));
        Assert.Equal(1, Count("SELECT COUNT(*) FROM KMAOOBRAALOC WHERE CODORDEM=@o AND CODMO='MO01'", order));
        Assert.Equal(1, Count("SELECT COUNT(*) FROM KPARADAATV WHERE CODORDEM=@o AND CODRAZAO='01'", order));
        // Recording moves the order to status 3.
        Assert.Equal(3, Count("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", order));
        // The page shows the stop with its reason's description.
        Assert.Contains("TROCA DE LAMINAS", page);
    }

    [Fact]
    public async Task A_consumable_without_quantity_is_refused_with_the_codes_message()
    {
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9702", "4", "0");
        var page = await b.PostBack(Url(order), new() { ["DropDownList1"] = "9704", ["qtdconsumo"] = "", ["btnconfmodalconsumo"] = "Apontar" });
        // The code's message comes back in a warning, and nothing is stored.
        Assert.Contains("toastr.warning('Informe a quantidade do produto !')", page);
        Assert.Equal(0, Count("SELECT COUNT(*) FROM KATVORDEMMP WHERE CODORDEM=@o AND IDPRODUTO=9704", order));
    }

    [Fact]
    public async Task An_order_in_apontamento_is_concluded()
    {
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9702", "4", "0");
        // The order is concluded from status 3 and ends at status 5.
        await b.PostBack(Url(order), new() { ["status"] = "3", ["btnconcluir"] = "Concluir" });
        Assert.Equal(5, Count("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", order));
    }

    [Fact]
    public async Task Starting_an_order_again_shows_why_its_items_could_not_be_created()
    {
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9702", "4", "0");
        // Concluding from status 0 starts the order and creates its KITEMORDEM row. Doing it again
        // repeats that insert, so the page shows the database's duplicate-key text and only one
        // item remains.
        await b.PostBack(Url(order), new() { ["status"] = "0", ["btnconcluir"] = "Concluir" });
        var page = await b.PostBack(Url(order), new() { ["status"] = "0", ["btnconcluir"] = "Concluir" });
        Assert.Contains("toastr.warning('duplicate key", page);
        Assert.Equal(1, Count("SELECT COUNT(*) FROM KITEMORDEM WHERE CODORDEM=@o", order));
    }

    [Fact]
    public async Task A_write_off_posts_the_block_and_then_the_consumables_and_a_second_one_posts_nothing_again()
    {
        var (b, order) = await NewOrder();
        await AddBlock(b, order, "9702", "4", "0");
        await b.PostBack(Url(order), new() { ["DropDownList1"] = "9704", ["qtdconsumo"] = "12,5", ["btnconfmodalconsumo"] = "Apontar" });
        // service=out writes off the order's block and consumables.
        string url = "movestoque.aspx?service=out&source=Serrada&order=" + Uri.EscapeDataString(order);
        try
        {
            // Two rounds. The first creates two TMOV rows, the block first and then the
            // consumables. The second finds nothing left unposted, so the count stays at 2.
            for (int i = 0; i < 2; i++)
            {
                await b.Get(url);
                await b.PostBack(url, new() { ["dataentrada"] = "2026-12-13", ["btnentraestoque"] = "Efetivar Baixa" });
                Assert.Equal(2, Count("SELECT COUNT(*) FROM TMOV WHERE CAMPOLIVRE1=@o", order));
            }
            // One ZPRODMOV row of type B, and no KATVORDEMMP row with EFETIVADO 0, show that
            // everything was posted exactly once.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM ZPRODMOV WHERE CODORDEM=@o AND TIPO='B'", order));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM KATVORDEMMP WHERE CODORDEM=@o AND EFETIVADO=0", order));
        }
        finally
        {
            // the write-offs go, giving block 9702 back its stock for the other tests
            for (object idmov; (idmov = Db.Scalar("SELECT TOP 1 IDMOV FROM TMOV WHERE CAMPOLIVRE1=@o", ("@o", order))) != null;)
                Assert.Contains("sucesso", await b.Service("DeletaMov", new() { ["user"] = "mestre", ["codcoligada"] = "1", ["idmov"] = idmov.ToString() }));
        }
    }

    [Fact]
    public async Task Raw_slabs_generated_again_with_a_date_that_is_none_keep_the_earlier_ones()
    {
        var (b, order) = await OrderWithSlabs();
        string url = "cbgenerate.aspx?order=" + Uri.EscapeDataString(order);
        await b.Get(url);
        // The entry date is not a valid calendar date. The five slabs from the first run must
        // still be the only ones, both in ZLOTEPRDCOMPL and in TLOTEPRD tagged with the order in
        // CAMPOLIVRE1.
        await b.PostBack(url, new() { ["DropDownList1"] = "9701", ["dataentrada"] = "2026-13-45", ["dpLocal"] = "CB01", ["btngera"] = "Gerar chapas" });
        Assert.Equal(5, Count("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o AND IDLOTEORIGEM=9701", order));
        Assert.Equal(5, Count("SELECT COUNT(*) FROM TLOTEPRD WHERE CAMPOLIVRE1='ZaltaTor - Ordem[' + @o + ']'", order));
    }

    [Fact]
    public async Task The_raw_slabs_of_a_block_go_into_stock_with_the_measures_given()
    {
        var (b, order) = await OrderWithSlabs();
        // Each slab number is looked up on its own, so a missing one leaves an empty entry and the
        // joined string differs.
        Assert.Equal("9701.01;9701.02;9701.03;9701.04;9701.05", string.Join(";", Enumerable.Range(1, 5).Select(i =>
            Db.Scalar("SELECT NUMLOTE FROM TLOTEPRD WHERE CAMPOLIVRE1='ZaltaTor - Ordem[' + @o + ']' AND NUMLOTE=@n", ("@o", order), ("@n", $"9701.{i:00}")))));
        // The two 3 cm slabs are product 9703 at 0.03.
        Assert.Equal(2, Count("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o AND IDLOTEORIGEM=9701 AND IDPRD=9703 AND ESPESSURALIQUIDA=0.03", order));

        string idlote = Db.Scalar("SELECT CAST(IDLOTE AS VARCHAR) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o AND RGLOTE='9701.01'", ("@o", order)).ToString();
        // updatecb accepts a decimal comma: 2,85 is stored as 2.8500. The net area 4.76 = 2.8 ×
        // 1.7 becomes QUANTIDADELIQUIDA.
        Assert.Equal("true", await b.Service("updatecb", new()
        {
            ["idlote"] = idlote, ["rglote"] = "9701.01", ["sequencial"] = "1", ["compb"] = "2,85", ["altb"] = "1.75", ["m2b"] = "4.988",
            ["compl"] = "2.8", ["altl"] = "1.7", ["m2l"] = "4.76"
        }));
        Assert.Equal("2.8500;1.7500;4.7600", Db.Scalar("SELECT CAST(COMPRIMENTOBRUTO AS VARCHAR)+';'+CAST(ALTURABRUTA AS VARCHAR)+';'+CAST(QUANTIDADELIQUIDA AS VARCHAR) FROM ZLOTEPRDCOMPL WHERE IDLOTE=" + idlote));
    }

    [Fact]
    public async Task Movestoque_posts_the_raw_slabs_to_the_ERP_and_to_KMOVESTOQUE()
    {
        var (b, order) = await OrderWithSlabs();
        string url = "movestoque.aspx?service=in&source=Serrada&order=" + Uri.EscapeDataString(order);
        // The entry page lists each slab by number and description, and .05 is a 3 cm slab.
        Assert.Contains("9701.05 - CHAPA BRUTA GRANITO BRANCO SIENA 3CM", await b.Get(url));
        await b.PostBack(url, new() { ["dataentrada"] = "2026-12-13", ["btnentraestoque"] = "Efetivar Entrada" });

        // The generated slabs point to the movement created for them.
        var idmov = Convert.ToInt32(Db.Scalar("SELECT TOP 1 IDMOV FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o", ("@o", order)));
        // The movement is of type 1.1.01 and tagged with the order, with one item and one lot item
        // per slab.
        Assert.Equal("1.1.01", Db.Scalar("SELECT CODTMV FROM TMOV WHERE IDMOV=" + idmov + " AND CAMPOLIVRE1=@o", ("@o", order)));
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TITMMOV WHERE IDMOV=" + idmov)));
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TITMLOTEPRD WHERE IDMOV=" + idmov)));
        // KMOVESTOQUE holds one row per slab with TIPOMOV E and a negative quantity.
        Assert.Equal(5, Count("SELECT COUNT(*) FROM KMOVESTOQUE WHERE CODORDEM=@o AND TIPOMOV='E' AND QTDE<0 AND IDMOV=" + idmov, order));
        // the ERP numbers the movement after the others of its type and records when and by whom it was made
        Assert.Equal("mestre", Db.Scalar("SELECT USUARIOCRIACAO FROM TMOV WHERE HORARIOEMISSAO IS NOT NULL AND IDMOV=" + idmov));
        // No other 1.1.01 movement of company 1 may have a number equal to or above this one, so
        // the new movement holds the highest NUMEROMOV.
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TMOV T WHERE T.CODCOLIGADA=1 AND T.CODTMV='1.1.01' AND T.IDMOV<>" + idmov +
            " AND CAST(T.NUMEROMOV AS INT) >= (SELECT CAST(NUMEROMOV AS INT) FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=" + idmov + ")")));
    }

    [Fact]
    public async Task The_transfer_movement_of_the_order_goes_to_the_ERP()
    {
        var (b, order) = await OrderWithSlabs();
        string url = "movestoque.aspx?service=in&source=Serrada&order=" + Uri.EscapeDataString(order);
        await b.Get(url);
        await b.PostBack(url, new() { ["dataentrada"] = "2026-12-13", ["btnentraestoque"] = "Efetivar Entrada" });
        await b.Get(Url(order));
        // Gerar NFT runs after the entry above has posted the slabs.
        await b.PostBack(Url(order), new() { ["btngeranft"] = "Gerar NFT" });

        // The order keeps the transfer movement's id in IDMOVNFT.
        var idmov = Db.Scalar("SELECT IDMOVNFT FROM KORDEM WHERE CODORDEM=@o", ("@o", order));
        Assert.Equal("1.1.02", Db.Scalar("SELECT CODTMV FROM TMOV WHERE IDMOV=" + idmov));
        // Two items on the transfer movement, while all five of the order's slabs appear as its
        // lot items.
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TITMMOV WHERE IDMOV=" + idmov)));
        Assert.Equal(5, Count("SELECT COUNT(*) FROM TITMLOTEPRD T JOIN ZLOTEPRDCOMPL Z ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA WHERE Z.CODORDEM=@o AND T.IDMOV=" + idmov, order));
    }

    [Fact]
    public async Task The_labels_page_lists_the_slabs_of_the_order()
    {
        var (b, order) = await OrderWithSlabs();
        var page = await b.Get("serradalabel.aspx?type=op&ordem=" + Uri.EscapeDataString(order));
        // One label per slab, and the last one is 9701.05.
        Assert.Equal(5, Regex.Matches(page, "class=\"etiqueta\"").Count);
        Assert.Contains("<b>9701.05</b>", page);
    }
}
