/*
 * Drives the quarry block catalogue, the customer block queue and block sales orders through a
 * logged-in browser, then checks the pages and the database. Catalogue and queue pages save
 * through singledit.aspx, and Post sends their fields there as a JSON array of name/value objects.
 * Sales orders are ASP.NET postbacks whose event targets are read from the current page with
 * Target, so each step has to act on the page left by the previous one. Unique gives fresh block
 * numbers and client names, so repeated runs against the same database do not collide with earlier
 * rows.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Quarry block catalogue, block queue and block sales orders, on the seed's blocks 3301/3302 of Verde Ubatuba (material 331).</summary>
public class BlockSalesTests
{
    /// <summary>
    /// Logs in with Login's defaults; the reservation asserts expect this session's user, mestre,
    /// as USUARIORESERVA.
    /// </summary>
    static async Task<Browser> Mestre()
    {
        var b = new Browser();
        await b.Login();
        return b;
    }

    /// <summary>Posts a form's fields to singledit.aspx as the pages' scripts do (jQuery serializeArray as JSON).</summary>
    static async Task<string> Post(Browser b, string get, params (string name, string value)[] fields)
    {
        // Each field becomes {"name":...,"value":...}, the same shape a form's serializeArray
        // yields, sent as a text/plain body.
        var json = JsonSerializer.Serialize(fields.Select(f => new { f.name, f.value }));
        var answer = await b.Http.PostAsync("singledit.aspx?get=" + get, new StringContent(json, Encoding.UTF8, "text/plain"));
        // A failing status fails the test, with the endpoint and the response body in the message.
        Assert.True(answer.IsSuccessStatusCode, get + ": " + await answer.Content.ReadAsStringAsync());
        return await answer.Content.ReadAsStringAsync();
    }

    static async Task<int> NewCatalogueBlock(Browser b, string numbloco)
    {
        // An empty id makes postbloco insert; volume 10.013 is 3.1 x 1.9 x 1.7, and the endpoint
        // answers the quoted string "retorno:ok".
        Assert.Equal("\"retorno:ok\"", await Post(b, "postbloco", ("id", ""), ("numbloco", numbloco), ("idmaterial", "331"), ("codclassificacao", "A"),
            ("codfilial", "1"), ("comprimento", "3.1"), ("altura", "1.9"), ("largura", "1.7"), ("volume", "10.013"), ("datainc", "2026-03-02"), ("idstatus", "1"), ("observacao", "")));
        // The new block's id is the highest catalogue id with this block number.
        return Convert.ToInt32(Db.Scalar("SELECT MAX(ID) FROM TZALTATOR3213 WHERE NUMBLOCO=@n", ("@n", numbloco)));
    }

    /// <summary>
    /// The ticks modulo 100000000 add up to eight digits to the prefix.
    /// </summary>
    static string Unique(string prefix) => prefix + DateTime.Now.Ticks % 100000000;

    /// <summary>The unique id of a LinkButton or grid, as its __doPostBack link names it.</summary>
    static string Target(string page, string id, int n = 0) => Regex.Matches(page, "__doPostBack\\(&#39;([^&]*\\$" + id + ")&#39;")[n].Groups[1].Value;

    [Fact]
    public async Task A_catalogue_block_is_created_and_edited()
    {
        var b = await Mestre();
        string numbloco = Unique("P");
        int id = await NewCatalogueBlock(b, numbloco);
        var page = await b.Get("blocopedreira.aspx");
        // The list shows the dimensions with four decimals, classification A as EXTRA and status 1
        // as DISPONIVEL.
        Assert.Contains("<td>" + numbloco + "</td><td>GRANITO VERDE UBATUBA</td><td>EXTRA</td><td>3.1000</td><td>1.9000</td><td>1.7000</td><td>10.0130</td><td>DISPONIVEL</td>", page);

        var edit = await b.Get("singledit.aspx?get=editblock&idbloco=" + id);
        Assert.Contains("\"NUMBLOCO\":\"" + numbloco + "\"", edit);
        // The edit data gives the inclusion date in dd/MM/yyyy as DATACONVERT.
        Assert.Contains("\"DATACONVERT\":\"02/03/2026\"", edit);
        // Posting with the block's id updates it; the row shows the new volume, class and date and
        // keeps the observation's apostrophe.
        await Post(b, "postbloco", ("id", id.ToString()), ("numbloco", numbloco), ("idmaterial", "331"), ("codclassificacao", "B"), ("volume", "9.5"), ("datainc", "2026-03-05"), ("observacao", "bloco d'agua"));
        Assert.Equal("9.5000;B;20260305;bloco d'agua", Db.Scalar("SELECT CAST(VOLUME AS VARCHAR)+';'+CODCLASSIFICACAO+';'+CONVERT(VARCHAR(8),DATAINC,112)+';'+COALESCE(OBSERVACAO,'') FROM TZALTATOR3213 WHERE ID=@i", ("@i", id)));
    }

    [Fact]
    public async Task A_catalogue_block_is_reserved_for_a_customer_with_its_notice_mailed_and_released()
    {
        var b = await Mestre();
        string numbloco = Unique("R");
        int id = await NewCatalogueBlock(b, numbloco);
        // Customer lookup by CNPJ, returning its data as JSON.
        var cliente = await b.Get("singledit.aspx?get=getcustomer&cnpj=11222333000144");
        Assert.Contains("\"NOMEFANTASIA\":\"MARMORARIA PEDRA BELA\"", cliente);
        await Post(b, "reservabloco&idbloco=" + id, ("cnpjreserva", "11222333000144"), ("cpfreserva", ""), ("clientereserva", "MARMORARIA PEDRA BELA"),
            ("nomecontato", "Ana D'Avila"), ("telefonecliente", ""), ("emailcliente", "compras@pedrabela.example"));
        // Reserving sets status 771 and stores the customer, the contact and the session user on
        // the block.
        Assert.Equal("771;MARMORARIA PEDRA BELA;mestre;Ana D'Avila", Db.Scalar("SELECT CAST(IDSTATUS AS VARCHAR)+';'+CLIENTERESERVA+';'+USUARIORESERVA+';'+NOMECONTATO FROM TZALTATOR3213 WHERE ID=@i", ("@i", id)));
        Assert.Contains("<td>RESERVADO</td><td>MARMORARIA PEDRA BELA</td>", await b.Get("blocopedreira.aspx"));

        // the reservation notice, which the page sends next, arrives in the local mailbox
        Assert.True((await b.Http.GetAsync("singledit.aspx?get=sendmail&bloco=" + numbloco)).IsSuccessStatusCode);
        // Exactly one message in the local mailbox may mention this block; the unique block number
        // keeps older notices from matching.
        var aviso = Directory.GetFiles("/tmp/zaltator/mail/new").Select(File.ReadAllText).Single(m => m.Contains("O Bloco " + numbloco + " foi reservado para sua empresa."));
        Assert.Contains("Subject: Aviso - Reserva de Bloco", aviso);

        Assert.Equal("\"retorno:ok\"", await b.Get("singledit.aspx?get=removereserva&idbloco=" + id));
        // Releasing returns the block to status 1 and clears the reserving customer and e-mail.
        Assert.Equal("1;", Db.Scalar("SELECT CAST(IDSTATUS AS VARCHAR)+';'+COALESCE(CLIENTERESERVA,'')+COALESCE(EMAILCLIENTE,'') FROM TZALTATOR3213 WHERE ID=@i", ("@i", id)));
    }

    [Fact]
    public async Task A_request_enters_the_queue_is_served_with_an_available_block_that_gets_reserved_and_reopening_frees_it()
    {
        var b = await Mestre();
        // The catalogue block for this test gets block number 3302; serving the request with
        // blocos=3302 below reserves this block.
        int bloco = await NewCatalogueBlock(b, "3302");
        string cliente = Unique("CLIENTE ");
        // An empty id inserts the request; the second post carries its id and updates quantity 2
        // to 1 and the observation.
        await Post(b, "postfila&idbloco=", ("id", ""), ("nomecliente", cliente), ("cnpjcliente", ""), ("idmaterial", "331"), ("quantidade", "2"), ("observacao", "cliente d'oeste"));
        int fila = Convert.ToInt32(Db.Scalar("SELECT ID FROM TZALTATOR3214 WHERE NOMECLIENTE=@c", ("@c", cliente)));
        await Post(b, "postfila&idbloco=" + fila, ("id", fila.ToString()), ("nomecliente", cliente), ("cnpjcliente", ""), ("idmaterial", "331"), ("quantidade", "1"), ("observacao", "urgente"));
        Assert.Contains("\"QUANTIDADE\":1,\"OBSERVACAO\":\"urgente\",\"IDSTATUS\":1", await b.Get("singledit.aspx?get=editqueue&idbloco=" + fila));
        Assert.Contains("<td>" + cliente + "</td><td>GRANITO VERDE UBATUBA</td><td>1</td><td>AGUARDANDO</td>", await b.Get("blockqueue.aspx"));

        // blocodisp lists the available blocks of material 331 as ID/NUMBLOCO pairs.
        Assert.Contains("{\"ID\":3302,\"NUMBLOCO\":\"3302\"}", await b.Get("singledit.aspx?get=blocodisp&idmaterial=331"));
        // Status 2 serves the request; the queue then shows ATENDIDA with the block, and the block
        // takes status 771 with the request's id and client.
        await b.Get("singledit.aspx?get=changestatusfila&idbloco=" + fila + "&idstatus=2&blocos=3302");
        Assert.Contains("<td>" + cliente + "</td><td>GRANITO VERDE UBATUBA</td><td>1</td><td>ATENDIDA</td><td>3302</td>", await b.Get("blockqueue.aspx"));
        Assert.Equal("771;" + fila + ";" + cliente, Db.Scalar("SELECT CAST(IDSTATUS AS VARCHAR)+';'+CAST(IDFILA AS VARCHAR)+';'+CLIENTERESERVA FROM TZALTATOR3213 WHERE ID=@i", ("@i", bloco)));

        // Status 1 reopens the request, which clears its BLOCOSATEND and frees the block back to
        // status 1 with no client.
        await b.Get("singledit.aspx?get=changestatusfila&idbloco=" + fila + "&idstatus=1");
        Assert.Equal("1;", Db.Scalar("SELECT CAST(IDSTATUS AS VARCHAR)+';'+COALESCE(BLOCOSATEND,'') FROM TZALTATOR3214 WHERE ID=@i", ("@i", fila)));
        Assert.Equal("1;", Db.Scalar("SELECT CAST(IDSTATUS AS VARCHAR)+';'+COALESCE(CLIENTERESERVA,'') FROM TZALTATOR3213 WHERE ID=@i", ("@i", bloco)));
    }

    [Fact]
    public async Task A_block_sales_order_keeps_what_was_typed_gets_two_lots_and_totals_their_prices()
    {
        var b = await Mestre();
        string numero = Unique("PV");
        // Loads the new-order form (idmov -1) so the postback below starts from its state.
        await b.Get("OrderBlockDet.aspx?idmov=-1&nummov=Novo");
        // Amounts use decimal commas; the event target fires the insert button, and the saved
        // order has type 2.1.01, freight 100 and discount 50.
        await b.PostBack("OrderBlockDet.aspx?idmov=-1&nummov=Novo", new()
        {
            ["NUMEROMOVTextBox"] = numero, ["CODCFODropDownList"] = "C00002", ["DATAEMISSAOTextBox"] = "10/12/2026",
            ["VALORDESCTextBox"] = "50,00", ["VALORSEGUROTextBox"] = "0,00", ["VALORFRETETextBox"] = "100,00", ["__EVENTTARGET"] = Target(b.Page, "btninsert")
        });
        // The new movement id is read from the label the page shows after the insert.
        string idmov = Regex.Match(b.Page, "<span id=\"IDMOVLabel1\">(\\d+)</span>").Groups[1].Value;
        Assert.Equal("2.1.01;C00002;20261210;100.0000;50.0000", Db.Scalar("SELECT CODTMV+';'+CODCFO+';'+CONVERT(VARCHAR(8),DATAEMISSAO,112)+';'+CAST(VALORFRETE AS VARCHAR)+';'+CAST(VALORDESC AS VARCHAR) FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@i AND NUMEROMOV=@n", ("@i", idmov), ("@n", numero)));

        string url = "OrderBlockDet.aspx?idmov=" + idmov + "&nummov=Novo";
        // Finds the checkbox in the row whose next cell is the lot number; it reads b.Page each
        // time it is called.
        string Check(string lote) => Regex.Match(b.Page, "name=\"([^\"]+)\" /></td><td>" + lote + "</td>").Groups[1].Value;
        // Checking lots 3301 and 3302 adds one lot row each to the order.
        await b.PostBack(url, new() { [Check("3301")] = "on", [Check("3302")] = "on", ["btnincblocos"] = "Incluir blocos no pedido" });
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TITMLOTEPRD WHERE CODCOLIGADA=1 AND IDMOV=@i AND IDLOTE IN (3301, 3302)", ("@i", idmov))));

        // For each grid row, an Edit$row event opens its editor; then the price is posted through
        // the row's first control, whose target is read again from the page now shown.
        foreach (var (row, preco) in new[] { (0, "1500,00"), (1, "1200,50") })
        {
            string grid = Target(b.Page, "GridViewItens");
            await b.PostBack(url, new() { ["__EVENTTARGET"] = grid, ["__EVENTARGUMENT"] = "Edit$" + row });
            await b.PostBack(url, new() { ["precounit"] = preco, ["__EVENTTARGET"] = Target(b.Page, "GridViewItens\\$ctl\\d+\\$ctl00") });
        }
        await b.PostBack(url, new() { ["__EVENTTARGET"] = Target(b.Page, "btnpost") });
        // Net is gross plus freight 100 minus discount 50: 20.163,00 + 50 = 20.213,00, and after
        // the second row is deleted, 12960 + 50 = 13010.
        Assert.Matches("value=\"20.163,00\"[^>]*id=\"VALORBRUTOTextBox\"", b.Page);
        Assert.Matches("value=\"20.213,00\"[^>]*id=\"VALORLIQUIDOTextBox\"", b.Page);
        Assert.Contains("<td>" + idmov + "</td><td>10/12/2026</td><td>STONE WORLD</td><td>20.163,00</td><td>20.213,00</td>", await b.Get("orderblock.aspx"));

        await b.Get(url);
        // Index 1 picks the second item's delete button, and the order's totals are saved again
        // without it.
        await b.PostBack(url, new() { ["__EVENTTARGET"] = Target(b.Page, "btndela", 1) });
        Assert.Equal("12960.0000;13010.0000", Db.Scalar("SELECT CAST(VALORBRUTO AS VARCHAR)+';'+CAST(VALORLIQUIDO AS VARCHAR) FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@i", ("@i", idmov)));
    }
}
