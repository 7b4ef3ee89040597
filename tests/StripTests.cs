/*
 * Runs strip orders, cut-piece orders and boxes of pieces through their pages end to end, then
 * checks through Db the rows those pages wrote. Each test logs in, creates an order with NewOrder,
 * adds slabs with AddSlab and pieces by postbacks, and reads tables to see what was stored. Lot
 * names are made from the first six characters of the order number. Every page is fetched with Get
 * before its first PostBack. To force a failing insert, a test plants a KITEMORDEM row and deletes
 * it before trying again. Some tests change the stock of the shared seed lots 9713 and 9715.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Strip orders (Tiras), cut-piece orders (Recortados) and boxes of pieces, on the seed's polished slabs
/// 9711 (2 cm, strips), 9713 and 9714 (3 cm, pieces) and the lot of ten pieces 9715.</summary>
public class StripTests
{
    /// <summary>
    /// Reads the number that the blank order page puts in its novaordem script variable. It then
    /// inserts the order under that number with the given service and loads its edit page, so the
    /// returned url is ready for postbacks.
    /// </summary>
    static async Task<(Browser b, string order, string url)> NewOrder(string page, string service)
    {
        var b = new Browser();
        await b.Login();
        string order = Regex.Match(await b.Get(page + "?order=-1"), "var novaordem='([^']+)'").Groups[1].Value;
        var args = new Dictionary<string, string>
        {
            ["campos"] = "", ["codordem"] = order, ["codcoligada"] = "1", ["tipo"] = "insert", ["user"] = "mestre", ["horimetro1"] = "",
            ["horimetro2"] = "", ["dtinicio"] = "2026-12-13T08:00", ["dtfim"] = "", ["descordem"] = "Teste", ["terceirizado"] = "N"
        };
        // Only the strip service gets a tear value; the cut-piece insert is sent without one.
        if (service == "posttiras") args["tear"] = "TEAR01";
        // Every Service call here is expected to answer with the text "true" on success.
        Assert.Equal("true", await b.Service(service, args));
        string url = page + "?order=" + Uri.EscapeDataString(order);
        await b.Get(url);
        return (b, order, url);
    }

    /// <summary>
    /// Searches the block by its RG in one postback, then adds the lot idlote from listachapas in a
    /// second one; the add always comes after the search.
    /// </summary>
    static async Task AddSlab(Browser b, string url, string rg, string idlote)
    {
        await b.PostBack(url, new() { ["buscabloco"] = rg, ["btndfd"] = "Buscar" });
        await b.PostBack(url, new() { ["listachapas"] = idlote, ["Button1"] = "Adicionar chapas" });
    }

    /// <summary>A strip order from slab 9711 with four strips of 2.4 x 0.15 m.</summary>
    static async Task<(Browser b, string order, string url)> StripOrder()
    {
        var (b, order, url) = await NewOrder("stripsedit.aspx", "posttiras");
        await AddSlab(b, url, "9701.31", "9711");
        // Four strips of 2.4 x 0.15 = 0.36 m² each make 1.44 m², the QTD later read from ZKITEMPA.
        await b.PostBack(url, new() { ["DropDownList6"] = "9721", ["qtdund"] = "4", ["comprimento"] = "2.4", ["altura"] = "0.15", ["Button11"] = "Apontar peças" });
        return (b, order, url);
    }

    /// <summary>A login whose redirect to Default.aspx, which puts the company into the session, is not followed.</summary>
    internal static async Task<HttpClient> LoginWithoutCompany()
    {
        // Redirects are off, so the redirect that the login POST answers with is never followed;
        // the cookie keeps the login, but Default.aspx never runs to store a company.
        var http = new HttpClient(new HttpClientHandler { CookieContainer = new System.Net.CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Browser.Url) };
        // Copies every hidden input of the login page. The values are HTML-decoded because
        // FormUrlEncodedContent encodes them again. The pattern needs the attributes in name, id,
        // value order.
        var form = Regex.Matches(await http.GetStringAsync("login.aspx"), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => System.Net.WebUtility.HtmlDecode(m.Groups[2].Value));
        form["usuario"] = "mestre"; form["senha"] = "zaltator"; form["btnLogin"] = "Entrar";
        await http.PostAsync("login.aspx", new FormUrlEncodedContent(form));
        return http;
    }

    [Fact]
    public async Task The_order_pages_of_a_session_without_a_company_close_the_window_and_of_an_expired_one_say_so()
    {
        var http = await LoginWithoutCompany();
        // With a login but no company, the edit pages answer with a script that closes the window;
        // a new Browser that never logged in gets the expired-session text instead.
        Assert.Contains("window.close();", await http.GetStringAsync("stripsedit.aspx?order=-1"));
        Assert.Contains("window.close();", await http.GetStringAsync("indtilesedit.aspx?order=-1"));
        Assert.Contains("Sessão expirada", await new Browser().Get("indtilesedit.aspx?order=-1"));
        Assert.Contains("Sessão expirada", await new Browser().Get("cvtredit.aspx?id=CX1"));
    }

    static object Value(string sql, string order) => Db.Scalar(sql, ("@o", order));
    static int Count(string sql, string order) => Convert.ToInt32(Value(sql, order));

    [Fact]
    public async Task A_strip_order_records_its_slab_pieces_consumption_labour_and_a_stop_and_is_concluded()
    {
        var (b, order, url) = await StripOrder();
        // Records consumption of product 9706, four hours of labour MO01 and a 30-minute stop 01,
        // each through its own modal button.
        await b.PostBack(url, new() { ["DropDownList1"] = "9706", ["qtdconsumo"] = "2", ["btnconfmodalconsumo"] = "Apontar" });
        await b.PostBack(url, new() { ["DropDownList2"] = "MO01", ["modaldthrinicio"] = "2026-12-13T08:00", ["modaldthrfinal"] = "2026-12-13T12:00", ["Button3"] = "Apontar" });
        var page = await b.PostBack(url, new()
        {
            ["DropDownList3"] = "01", ["dthrparadainicio"] = "2026-12-13T09:00", ["dthrparadafim"] = "2026-12-13T09:30", ["observacaoparada"] = "troca", ["Button4"] = "Apontar"
        });
        // The page shows the stop by its description, not by its code.
        Assert.Contains("TROCA DE LAMINAS", page);
        // Slab 9711 is kept with structure TIR-971 and a consumption of 5.22, joined on order and
        // lot.
        Assert.Equal("TIR-971;5.2200", Value("SELECT K.CODESTRUTURA+';'+CAST(M.QUANTIDADE AS VARCHAR) FROM ZKITEMMP K JOIN KATVORDEMMP M ON M.CODORDEM=K.CODORDEM AND M.IDLOTE=K.IDLOTE WHERE K.CODORDEM=@o AND K.IDLOTE=9711", order));
        Assert.Equal(1.44m, Value("SELECT QTD FROM ZKITEMPA WHERE CODORDEM=@o AND IDPRD=9721 AND QTDUND=4", order));
        Assert.Equal(2m, Value("SELECT QUANTIDADE FROM KATVORDEMMP WHERE CODORDEM=@o AND IDPRODUTO=9706", order));
        // One labour row plus one stop row.
        Assert.Equal(2, Count("SELECT (SELECT COUNT(*) FROM KMAOOBRAALOC WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM KPARADAATV WHERE CODORDEM=@o)", order));

        await b.PostBack(url, new() { ["status"] = "3", ["btnconcluir"] = "Concluir" });
        // Concluding sets status 5 and keeps the order's purpose TIRAS.
        Assert.Equal("TIRAS;5", Value("SELECT FINALIDADE+';'+CAST(STATUS AS VARCHAR) FROM KORDEM WHERE CODORDEM=@o", order));
    }

    [Fact]
    public async Task Starting_the_recording_creates_the_order_items_and_pieces_without_units_are_refused()
    {
        var (b, order, url) = await StripOrder();
        // The same piece line with an empty unit count is refused before saving, so ZKITEMPA keeps
        // only the row from StripOrder.
        var page = await b.PostBack(url, new() { ["DropDownList6"] = "9721", ["qtdund"] = "", ["comprimento"] = "2.4", ["altura"] = "0.15", ["Button11"] = "Apontar peças" });
        Assert.Contains("toastr.warning('Informe a Quantidade de Unidades !')", page);
        Assert.Equal(1, Count("SELECT COUNT(*) FROM ZKITEMPA WHERE CODORDEM=@o", order));

        // an item already there makes the items' insert fail: the order is not started and the error is shown
        Db.Exec("INSERT INTO KITEMORDEM (CODCOLIGADA, CODORDEM, IDITEMORDEM) VALUES (1, @o, 1)", ("@o", order));
        Assert.Contains("toastr.warning('duplicate key", await b.PostBack(url, new() { ["status"] = "0", ["btnconcluir"] = "Iniciar" }));
        Assert.Equal(0, Count("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", order));
        Db.Exec("DELETE FROM KITEMORDEM WHERE CODORDEM=@o", ("@o", order));
        // Once the planted row is gone, the same Iniciar postback starts the order: status 3 and a
        // single item 1 on structure TIR-971.
        await b.PostBack(url, new() { ["status"] = "0", ["btnconcluir"] = "Iniciar" });
        Assert.Equal(3, Count("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", order));
        Assert.Equal("1;TIR-971", Value("SELECT CAST(IDITEMORDEM AS VARCHAR)+';'+CODESTRUTURA FROM KITEMORDEM WHERE CODORDEM=@o", order));
    }

    [Fact]
    public async Task The_strips_of_an_order_go_into_stock_and_are_listed_as_free_strips_of_their_lot()
    {
        var (b, order, url) = await StripOrder();
        await b.PostBack(url, new() { ["status"] = "0", ["btnconcluir"] = "Iniciar" });
        // The lot name is "T" plus six characters of the order number; the strips become lots .01
        // to .04.
        string lote = "T" + order[..6], gen = "stripgenerate.aspx?order=" + Uri.EscapeDataString(order);
        await b.Get(gen);
        await b.PostBack(gen, new() { ["DropDownList1"] = "9721", ["Lote"] = lote, ["dataentrada"] = "2026-12-13", ["codclassificacao"] = "A", ["dpLocal"] = "CB01", ["btngera"] = "Gerar tiras" });
        // Posting DropDownList1 as event target reloads the grid of generated lots of product
        // 9721; each row carries its lot id in an idlote input.
        var page = await b.PostBack(gen, new() { ["DropDownList1"] = "9721" }, "DropDownList1");
        var ids = Regex.Matches(page, "class=\"idlote\" value='(\\d+)'").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(4, ids.Count);
        // a date typed day first stops a second generation, and the lots generated first stay
        await b.PostBack(gen, new() { ["DropDownList1"] = "9721", ["Lote"] = lote, ["dataentrada"] = "13/12/2026", ["codclassificacao"] = "A", ["dpLocal"] = "CB01", ["btngera"] = "Gerar tiras" });
        Assert.Equal(4, Count("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o AND IDLOTE IN (" + string.Join(",", ids) + ")", order));
        // Overwrites the first strip's gross measures (2.5 x 0.16 = 0.4 m²) and net measures (2.4
        // x 0.15 = 0.36 m²).
        Assert.Equal("true", await b.Service("updatetiras", new()
        {
            ["idlote"] = ids[0], ["rglote"] = lote + ".01", ["sequencial"] = "", ["compb"] = "2.5", ["altb"] = "0.16", ["m2b"] = "0.4", ["compl"] = "2.4", ["altl"] = "0.15", ["m2l"] = "0.36"
        }));
        Assert.Equal(2.5m, Db.Scalar("SELECT COMPRIMENTOBRUTO FROM ZLOTEPRDCOMPL WHERE IDLOTE=" + ids[0]));

        string mov = "movestoque.aspx?service=in&source=Tiras&order=" + Uri.EscapeDataString(order);
        // The entry page lists each strip as its RG followed by the product description.
        Assert.Contains(lote + ".04 - TIRA GRANITO BRANCO SIENA 2CM", await b.Get(mov));
        await b.PostBack(mov, new() { ["dataentrada"] = "2026-12-13", ["btnentraestoque"] = "Efetivar Entrada" });
        // The entry's movement id is written onto the strip lots, and its TMOV of type 1.1.01
        // carries the order in CAMPOLIVRE1.
        var idmov = Convert.ToInt32(Value("SELECT MAX(IDMOV) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o", order));
        Assert.Equal("1.1.01", Value("SELECT CODTMV FROM TMOV WHERE IDMOV=" + idmov + " AND CAMPOLIVRE1=@o", order));
        Assert.Equal(4, Count("SELECT COUNT(*) FROM KMOVESTOQUE WHERE CODORDEM=@o AND TIPOMOV='E' AND CODESTRUTURA='TIR-971' AND IDMOV=" + idmov, order));
        // Four nets of 0.36 m² put 1.44 m² on location 01; the first strip's larger gross area
        // does not count.
        Assert.Equal(1.44m, Value("SELECT SUM(SALDOFISICO2) FROM TLOTEPRDLOC L JOIN ZLOTEPRDCOMPL Z ON Z.IDLOTE=L.IDLOTE AND Z.CODCOLIGADA=L.CODCOLIGADA WHERE Z.CODORDEM=@o AND L.CODLOC='01'", order));

        await b.Get(gen);
        // Once the strips are in stock, generating them again is refused with a warning.
        page = await b.PostBack(gen, new() { ["DropDownList1"] = "9721", ["Lote"] = lote, ["dataentrada"] = "2026-12-13", ["codclassificacao"] = "A", ["dpLocal"] = "CB01", ["btngera"] = "Gerar tiras" });
        Assert.Contains("toastr.warning('As Tiras já estão no Estoque !')", page);

        await b.Get("liststrips.aspx");
        page = await b.PostBack("liststrips.aspx", new() { ["input_bloco"] = lote, ["btnbuscacustomer"] = "Buscar" });
        // Searching liststrips by the lot name finds the four strip rows .01 to .04.
        Assert.Equal(4, Regex.Matches(page, "<td>" + lote + "\\.0\\d</td>").Count);
    }

    [Fact]
    public async Task Strip_orders_are_found_by_number_and_by_date_and_one_is_deleted_with_its_rows()
    {
        var (b, order, _) = await StripOrder();
        await b.Get("strips.aspx");
        // An empty number with today's date as both limits lists the new order. A search by its
        // number then gives exactly one row with a delete button, whose generated name is read
        // from the page.
        var page = await b.PostBack("strips.aspx", new() { ["input_serrada"] = "", ["dtinicial"] = DateTime.Today.ToString("yyyy-MM-dd"), ["dtfinal"] = DateTime.Today.ToString("yyyy-MM-dd"), ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains(">" + order + "</a>", page);
        page = await b.PostBack("strips.aspx", new() { ["input_serrada"] = order, ["dtinicial"] = "", ["dtfinal"] = "", ["btnbuscacustomer"] = "Buscar" });
        var delete = Regex.Matches(page, "name=\"([^\"]*btnexclui)\"");
        Assert.Single(delete);
        // Posting that button's name deletes the order; its KORDEM, ZKITEMMP, ZKITEMPA and
        // KATVORDEMMP rows must all go.
        await b.PostBack("strips.aspx", new() { [delete[0].Groups[1].Value] = "Excluir" });
        Assert.Equal(0, Count("SELECT (SELECT COUNT(*) FROM KORDEM WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM ZKITEMMP WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM ZKITEMPA WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM KATVORDEMMP WHERE CODORDEM=@o)", order));
    }

    [Fact]
    public async Task A_cut_piece_order_of_two_slabs_goes_into_stock_and_is_deleted_with_its_movements()
    {
        var (b, order, url) = await NewOrder("indtilesedit.aspx", "postrecortados");
        await AddSlab(b, url, "9702.31", "9713");
        await AddSlab(b, url, "9702.32", "9714");
        // The lot name is "R" plus six characters of the order number.
        string lote = "R" + order[..6];
        // Ten units, with length and height left empty, total 2.400 m², or 0.24 m² each.
        await b.PostBack(url, new() { ["DropDownList6"] = "9722", ["novolote"] = lote, ["qtdund"] = "10", ["comprimento"] = "", ["altura"] = "", ["Button11"] = "Apontar peças" });
        Assert.Contains("Total M2: 2.400", b.Page);
        Db.Exec("INSERT INTO KITEMORDEM (CODCOLIGADA, CODORDEM, IDITEMORDEM) VALUES (1, @o, 1)", ("@o", order));
        Assert.Contains("toastr.warning('duplicate key", await b.PostBack(url, new() { ["status"] = "0", ["btnconcluir"] = "Iniciar" }));
        Assert.Equal(0, Count("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", order));
        Db.Exec("DELETE FROM KITEMORDEM WHERE CODORDEM=@o", ("@o", order));
        await b.PostBack(url, new() { ["status"] = "0", ["btnconcluir"] = "Iniciar" });
        // Starting records a consumption of 4.59 for each of the two slabs.
        Assert.Equal(2, Count("SELECT COUNT(*) FROM KATVORDEMMP WHERE CODORDEM=@o AND IDLOTE IN (9713, 9714) AND QUANTIDADE=4.59", order));
        Assert.Equal(3, Count("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o AND FINALIDADE='RECORTADOS'", order));

        string mov = "movestoque.aspx?service=in&source=Recortados&order=" + Uri.EscapeDataString(order);
        await b.Get(mov);
        Assert.Contains("Processo Finalizado com Sucesso", await b.PostBack(mov, new() { ["dataentrada"] = "2026-12-13", ["btnentraestoque"] = "Efetivar Entrada" }));
        // a second submit posts nothing again
        Assert.Contains("Nenhum item para Movimentar !", await b.PostBack(mov, new() { ["dataentrada"] = "2026-12-13", ["btnentraestoque"] = "Efetivar Entrada" }));
        // The entry wrote one KMOVESTOQUE row even with the repeated submit.
        Assert.Equal(1, Count("SELECT COUNT(*) FROM KMOVESTOQUE WHERE CODORDEM=@o", order));
        // Count is used here to read the IDLOTE of the piece lot made by the entry.
        int idlote = Count("SELECT IDLOTE FROM ZKITEMPA WHERE CODORDEM=@o", order);
        // The piece lot's RG starts with R, and both its net quantity and its physical balance are
        // 2.4.
        Assert.Equal("R;2.4000;2.4000", Db.Scalar("SELECT LEFT(RGLOTE,1)+';'+CAST(QUANTIDADELIQUIDA AS VARCHAR)+';'+(SELECT CAST(SALDOFISICO2 AS VARCHAR) FROM TLOTEPRDLOC WHERE IDLOTE=Z.IDLOTE) FROM ZLOTEPRDCOMPL Z WHERE IDLOTE=" + idlote));
        // The entry of the new lot is recorded in KMOVESTOQUE as -2.4.
        Assert.Equal(-2.4m, Value("SELECT QTDE FROM KMOVESTOQUE WHERE CODORDEM=@o AND TIPOMOV='E' AND LOTE='" + lote + "'", order));
        var idmov = Value("SELECT IDMOV FROM KMOVESTOQUE WHERE CODORDEM=@o", order);
        // The slabs' balance before deletion is kept for the last assertion.
        var slabs = Value("SELECT SUM(SALDOFISICO2) FROM TLOTEPRDLOC WHERE IDLOTE IN (9713, 9714)", order);

        await b.Get("indtiles.aspx");
        var page = await b.PostBack("indtiles.aspx", new() { ["input_serrada"] = order, ["dtinicial"] = "", ["dtfinal"] = "", ["btnbuscacustomer"] = "Buscar" });
        await b.PostBack("indtiles.aspx", new() { [Regex.Match(page, "name=\"([^\"]*btnexclui)\"").Groups[1].Value] = "Excluir" });
        // Deletion removes the order, its stock movement, its piece rows and its activity rows.
        Assert.Equal(0, Count("SELECT (SELECT COUNT(*) FROM KORDEM WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM KMOVESTOQUE WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM ZKITEMPA WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM KATVORDEM WHERE CODORDEM=@o)", order));
        // The ERP movement, its items and its lot items go too, and the piece lot's balance drops
        // to zero.
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT (SELECT COUNT(*) FROM TMOV WHERE IDMOV=" + idmov + ") + (SELECT COUNT(*) FROM TITMMOV WHERE IDMOV=" + idmov + ") + (SELECT COUNT(*) FROM TITMLOTEPRD WHERE IDMOV=" + idmov + ")")));
        Assert.Equal(0m, Db.Scalar("SELECT SALDOFISICO2 FROM TLOTEPRDLOC WHERE IDLOTE=" + idlote));
        // the slabs' consumption was never posted, so their stock is not given back
        Assert.Equal(slabs, Value("SELECT SUM(SALDOFISICO2) FROM TLOTEPRDLOC WHERE IDLOTE IN (9713, 9714)", order));
    }

    [Fact]
    public async Task Deleting_a_cut_piece_order_gives_each_posted_consumption_back_and_takes_each_piece_row_off_its_lot()
    {
        var (b, order, url) = await NewOrder("indtilesedit.aspx", "postrecortados");
        await AddSlab(b, url, "9702.31", "9713");
        // slab 9713 used up by two posted consumptions (3 + 1.59), and 2 + 3 pieces of 0.6 x 0.4 put into lot 9715
        Db.Exec("INSERT INTO KATVORDEMMP (CODCOLIGADA, IDATVORDEMMATERIAPRIMA, CODORDEM, IDLOTE, QUANTIDADE, EFETIVADO) SELECT CODCOLIGADA, IDATVORDEMMATERIAPRIMA + 100000, CODORDEM, IDLOTE, 1.59, 1 FROM KATVORDEMMP WHERE CODORDEM=@o", ("@o", order));
        // The first row shrinks to 3 and is marked posted, so the two rows add up to 4.59.
        Db.Exec("UPDATE KATVORDEMMP SET QUANTIDADE=3, EFETIVADO=1 WHERE CODORDEM=@o AND QUANTIDADE=4.59", ("@o", order));
        Db.Exec("INSERT INTO ZKITEMPA (CODCOLIGADA, CODORDEM, IDLOTE, QTDUND, COMPRIMENTO, ALTURA) VALUES (1, @o, 9715, 2, 0.6, 0.4), (1, @o, 9715, 3, 0.6, 0.4)", ("@o", order));
        // Slab 9713 is set to zero and lot 9715 to 3.6 m² in both balance columns.
        Db.Exec("UPDATE TLOTEPRDLOC SET SALDOFISICO2=CASE IDLOTE WHEN 9713 THEN 0 ELSE 3.6 END, SALDOFISICO10=CASE IDLOTE WHEN 9713 THEN SALDOFISICO10 ELSE 3.6 END WHERE IDLOTE IN (9713, 9715)");

        await b.Get("indtiles.aspx");
        var page = await b.PostBack("indtiles.aspx", new() { ["input_serrada"] = order, ["dtinicial"] = "", ["dtfinal"] = "", ["btnbuscacustomer"] = "Buscar" });
        await b.PostBack("indtiles.aspx", new() { [Regex.Match(page, "name=\"([^\"]*btnexclui)\"").Groups[1].Value] = "Excluir" });
        // Worked example: 9713 gets 3 + 1.59 = 4.59 back. Lot 9715 loses 2 + 3 = 5 pieces of 0.6 x
        // 0.4 = 0.24 m², or 1.2 m², leaving 3.6 - 1.2 = 2.4 in both columns.
        Assert.Equal("4.5900;2.4000;2.4000", Db.Scalar("SELECT CAST(A.SALDOFISICO2 AS VARCHAR)+';'+CAST(B.SALDOFISICO2 AS VARCHAR)+';'+CAST(B.SALDOFISICO10 AS VARCHAR) FROM TLOTEPRDLOC A, TLOTEPRDLOC B WHERE A.IDLOTE=9713 AND B.IDLOTE=9715"));
    }

    [Fact]
    public async Task Tiles_finds_the_pieces_out_of_a_bundle_by_lot_and_by_material_and_a_materials_measures_are_edited()
    {
        var b = new Browser();
        await b.Login();
        await b.Get("tiles.aspx");
        // A partial block number and a material text both find the piece lot P9702.01.
        Assert.Contains("<td>P9702.01</td>", await b.PostBack("tiles.aspx", new() { ["input_num_bloco"] = "P970", ["input_material"] = "", ["Button2"] = "Buscar" }));
        Assert.Contains("<td>P9702.01</td>", await b.PostBack("tiles.aspx", new() { ["input_num_bloco"] = "", ["input_material"] = "60x40", ["Button2"] = "Buscar" }));

        Assert.Contains("href='linetempedit.aspx?id=9723'", await b.Get("listmatrecortados.aspx"));
        Assert.Contains("frmEdit", await b.Get("linetempedit.aspx?id=9723"));
        // postform updates the TPRD row with IDPRD 9723 from the JSON fields and key, with values
        // and codcoligada sent empty.
        Assert.Equal("true", await b.Service("postform", new()
        {
            ["fields"] = "{\"COMPRIMENTO\":0.4,\"LARGURA\":0.4,\"ESPESSURA\":0.03}", ["values"] = "", ["key"] = "{\"IDPRD\":9723}", ["table"] = "TPRD", ["type"] = "update", ["codcoligada"] = ""
        }));
        // The list shows the new measures with four decimals.
        Assert.Matches("LADRILHO GRANITO BRANCO SIENA 3CM</a>\\s*</td><td>0.4000</td><td>0.4000</td>", await b.Get("listmatrecortados.aspx"));
    }

    /// <summary>
    /// Builds the XML that SaveRecord takes for TirasDataServer: one box row with code, gross and
    /// net weight and class A, plus a lot row with IDLOTE 0.
    /// </summary>
    static string Box(string box, string gross, string net) => "<NewDataSet><ZCAVALETE><CODCAVALETE>" + box + "</CODCAVALETE><PESOBRUTO>" + gross + "</PESOBRUTO><PESOLIQUIDO>" + net +
        "</PESOLIQUIDO><CODCLASSIFICACAO>A</CODCLASSIFICACAO></ZCAVALETE><ZLOTEPRDCOMPL><IDLOTE>0</IDLOTE></ZLOTEPRDCOMPL></NewDataSet>";

    [Fact]
    public async Task A_box_takes_a_lot_of_pieces_its_totals_follow_the_lots_and_it_is_found_by_number_and_date()
    {
        var b = new Browser();
        await b.Login();
        // The box code is the clock's ticks modulo 100000000, so each run saves a new box.
        string box = "CX" + DateTime.Now.Ticks % 100000000, url = "cvtredit.aspx?id=" + box;
        // NEW=true creates the box; the last call sends NEW=false to update it.
        Assert.Equal("true", await b.Service("SaveRecord", new() { ["dataserver"] = "TirasDataServer", ["xmldata"] = Box(box, "120", "100"), ["context"] = "MESTRE;NEW=true" }));
        await b.Get(url);
        await b.PostBack(url, new() { ["numbox"] = box, ["btnlotes"] = "Lotes disponíveis" });
        // Choosing lot 9715 as event target shows its area per piece, 0.240; choosing 0 empties
        // the span.
        Assert.Contains("id=\"arealote\">0.240</span>", await b.PostBack(url, new() { ["numbox"] = box, ["dpLotes"] = "9715" }, "dpLotes"));
        Assert.Contains("id=\"arealote\"></span>", await b.PostBack(url, new() { ["numbox"] = box, ["dpLotes"] = "0" }, "dpLotes"));
        await b.PostBack(url, new() { ["numbox"] = box, ["dpLotes"] = "9715" }, "dpLotes");
        // 4 pieces x 0.24 = 0.96 m² go into the box totals in ZLOTEPRDAUXMAIN.
        await b.PostBack(url, new() { ["numbox"] = box, ["dpLotes"] = "9715", ["qtdund"] = "4", ["m2_lote"] = "0.96", ["btninserepa"] = "Adicionar" });
        Assert.Contains("<td>P9702.01</td>", b.Page);
        string totals = "SELECT CAST(QUANTIDADE AS VARCHAR)+';'+CAST(M2 AS VARCHAR) FROM ZLOTEPRDAUXMAIN WHERE NUMBOX=@o";
        Assert.Equal("4.0000;0.9600", Value(totals, box));
        // Editing the lot row to 5 pieces and 1.2 m² (5 x 0.24) rewrites the totals.
        await b.PostBack(url, new() { ["numbox"] = box, ["TextBox3"] = "9715", ["TextBox1"] = "5", ["TextBox2"] = "1.2", ["btnsalvalote"] = "Gravar" });
        Assert.Equal("5.0000;1.2000", Value(totals, box));
        // singledit answers the box as JSON, with its area and the block 9702.
        var json = await b.Http.GetStringAsync("singledit.aspx?get=TirasDataServer&filter=" + box);
        Assert.Contains("\"M2\":1.2000", json);
        Assert.Contains("\"BLOCK\":\"9702\"", json);

        await b.Get("cvtr.aspx");
        Assert.Contains(">" + box + "</a>", await b.PostBack("cvtr.aspx", new() { ["input_pedido"] = box, ["input_data"] = "", ["btnbusca"] = "Buscar" }));
        Assert.Contains(">" + box + "</a>", await b.PostBack("cvtr.aspx", new() { ["input_pedido"] = "", ["input_data"] = DateTime.Today.ToString("yyyy-MM-dd"), ["btnbusca"] = "Buscar" }));

        // Unlinking the lot removes its ZLOTEPRDAUX rows. DBNull as decimal? gives null, so the
        // next assertion holds when M2 is NULL.
        await b.Http.GetStringAsync("singledit.aspx?get=desvinculalotetiras&idlote=9715&numbox=" + box);
        Assert.Equal(0, Count("SELECT COUNT(*) FROM ZLOTEPRDAUX WHERE NUMBOX=@o", box));
        Assert.Null(Value("SELECT M2 FROM ZLOTEPRDAUXMAIN WHERE NUMBOX=@o", box) as decimal?);
        // A gross weight of 90 below a net weight of 100 is refused with this text instead of
        // "true".
        Assert.Equal("Erro: Peso Bruto não pode ser menor que o Peso Líquido ",
            await b.Service("SaveRecord", new() { ["dataserver"] = "TirasDataServer", ["xmldata"] = Box(box, "90", "100"), ["context"] = "MESTRE;NEW=false" }));
    }
}
