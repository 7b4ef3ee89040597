/*
 * Runs the load, shipping-document, order and invoicing flows end to end against the seed data. It
 * works through a logged-in Browser that calls pages and named services, and through Db for setup
 * and direct checks. Pedido and Carga build the XML that the order and load screens post, so a
 * test can create an order, put its lot on a load and invoice it. Photos, documents and mail
 * written by the app are found on disk under paths derived from Src. Each test removes the files
 * and rows it added in a finally block, because the seed rows are shared.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Loads, shipping documents, domestic orders and invoicing (seed: order 001701 of Construtora Alfa with blocks
/// 1701 and 1702, export order 001702 of Stone Imports with block 1703 in load 1701, block 1704 free, invoice 001701 id 1703).</summary>
public class CargaTests
{
    /// <summary>
    /// Detail page of the export order's load. sub carries the load number, and the page label
    /// shows it as order/sub.
    /// </summary>
    const string Det1702 = "cargamedet.aspx?idmov=1702&order=001702&sub=1701&coligada=1";
    /// <summary>
    /// Four levels up from the test binaries' folder and then src: the web app's source folder,
    /// where uploaded files land.
    /// </summary>
    static readonly string Src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/"));
    /// <summary>
    /// The loading photos folder: the lower-cased source path with each occurrence of the first
    /// folder name replaced by the second, plus fotocargame.
    /// </summary>
    static readonly string FotosCarga = Src.ToLower().Replace("zaltator", "smartgram") + "fotocargame";
    /// <summary>
    /// Four bytes used as file content. Uploads and downloads are compared with them byte for byte.
    /// </summary>
    static readonly byte[] Jpg = { 0xFF, 0xD8, 0xFF, 0xD9 };

    static async Task<Browser> Mestre()
    {
        var b = new Browser();
        await b.Login();
        return b;
    }

    /// <summary>An order of Construtora Alfa for one block, as ordermiedit builds it.</summary>
    static Task<string> Pedido(Browser b, string idlote) => b.Service("PostMovto", new()
    {
        ["user"] = "MESTRE", ["codcoligada"] = "1", ["idmov"] = "-1", ["filial"] = "1",
        ["xml"] = "<MovMovimento><TMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>01</CODLOC><CODTMV>2.1.01</CODTMV>" +
            "<TIPO>P</TIPO><STATUS>A</STATUS><NUMEROMOV></NUMEROMOV><DATAEMISSAO>2024-05-02</DATAEMISSAO><CODCFO>C00017</CODCFO><CODCOLCFO>1</CODCOLCFO></TMOV>" +
            "<TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>1</NSEQITMMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>01</CODLOC><IDPRD>1701</IDPRD>" +
            "<QUANTIDADE>4.5</QUANTIDADE><QUANTIDADEARECEBER>4.5</QUANTIDADEARECEBER><PRECOUNITARIO>1000</PRECOUNITARIO><VALORTOTALITEM>4500.00</VALORTOTALITEM></TITMMOV>" +
            "<TITMLOTEPRD><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>1</NSEQITMMOV><IDLOTE>" + idlote + "</IDLOTE><QUANTIDADE2>4.5</QUANTIDADE2></TITMLOTEPRD></MovMovimento>"
    });

    /// <summary>
    /// Posts a new load for vehicle 1 and customer C00017. blocos holds one Bloco element per lot,
    /// with its order id and item sequence. The answer is "true;" followed by the new load id.
    /// </summary>
    static Task<string> Carga(Browser b, string blocos) => b.Service("postcargas", new()
    {
        ["idcarga"] = "", ["idveiculo"] = "1", ["idmotorista"] = "", ["user"] = "MESTRE", ["codcfo"] = "C00017", ["codcoligada"] = "1",
        ["xmldata"] = "<NewDataSet>" + blocos + "</NewDataSet>", ["novo"] = "true", ["placa1"] = "MTE1A17", ["placa2"] = "", ["codtra"] = ""
    });

    /// <summary>
    /// Runs a count query and converts the scalar to int.
    /// </summary>
    static int Conta(string sql, params (string, object)[] args) => Convert.ToInt32(Db.Scalar(sql, args));

    [Fact]
    public async Task Cargamont_assembles_a_load_from_two_lots_that_cargami_finds_by_date_and_customer_and_DeleteCarga_removes_it()
    {
        var b = await Mestre();
        // Loads two lots of seed order 1701, on its items 1 and 2.
        var r = await Carga(b, "<Bloco><IdLote>1701</IdLote><IdMov>1701</IdMov><NSeq>1</NSeq></Bloco><Bloco><IdLote>1702</IdLote><IdMov>1701</IdMov><NSeq>2</NSeq></Bloco>");
        Assert.StartsWith("true;", r);
        var carga = r.Split(';')[1];
        // Both lots become rows of the one load, with the vehicle and plate given and no status
        // yet.
        Assert.Equal(2, Conta("SELECT COUNT(*) FROM ZMDCARGAS WHERE CODCOLIGADA=1 AND IDCARGA=@c AND IDMOV=1701 AND IDVEICULO=1 AND PLACA1='MTE1A17' AND STATUS IS NULL", ("@c", carga)));

        await b.Get("cargami.aspx");
        // The date range is wide enough to hold the new load, so the customer filter decides the
        // match.
        var page = await b.PostBack("cargami.aspx", new() { ["input_pedido"] = "", ["input_data1"] = "2024-01-01", ["input_data2"] = "2099-12-31", ["codcfo"] = "C00017", ["btnbuscacustomer"] = "Buscar" });
        // The row shows order 001701, the customer, 2 lots and a total of 17.0000 over the two
        // blocks.
        Assert.Matches(">" + carga + "</a>\\s*</td><td>001701</td><td>[^<]*</td><td>C00017</td><td>CONSTRUTORA ALFA</td><td>2</td><td>17.0000</td>", page);
        // A search for another customer must not show the load.
        page = await b.PostBack("cargami.aspx", new() { ["input_pedido"] = "", ["input_data1"] = "2024-01-01", ["input_data2"] = "2099-12-31", ["codcfo"] = "C00001", ["btnbuscacustomer"] = "Buscar" });
        Assert.DoesNotContain(">" + carga + "</a>", page);

        page = await b.Get("cargarom.aspx?idcarga=" + carga);
        // The packing list shows one line per lot of the load.
        Assert.Contains("<td>001701</td><td>1701</td>", page);
        Assert.Contains("<td>001701</td><td>1702</td>", page);

        // DeleteCarga must leave no row of the load at all.
        Assert.Equal("true", await b.Service("DeleteCarga", new() { ["user"] = "MESTRE", ["codcoligada"] = "1", ["idcarga"] = carga }));
        Assert.Equal(0, Conta("SELECT COUNT(*) FROM ZMDCARGAS WHERE IDCARGA=@c", ("@c", carga)));
    }

    [Fact]
    public async Task Cargame_finds_the_export_load_by_order_and_by_date_and_its_detail_opens_the_items()
    {
        var b = await Mestre();
        await b.Get("cargame.aspx");
        // The export load is found by its order number.
        var page = await b.PostBack("cargame.aspx", new() { ["input_pedido"] = "001702", ["input_data"] = "", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains("window.open('" + Det1702 + "'", page);
        // It is also found by its date; a search one day later must miss it.
        page = await b.PostBack("cargame.aspx", new() { ["input_pedido"] = "", ["input_data"] = "2024-03-15", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains("window.open('" + Det1702 + "'", page);
        page = await b.PostBack("cargame.aspx", new() { ["input_pedido"] = "", ["input_data"] = "2024-03-16", ["btnbuscacustomer"] = "Buscar" });
        Assert.DoesNotContain(Det1702, page);

        page = await b.Get(Det1702);
        Assert.Contains("<span id=\"lbl\">001702/1701</span>", page);
        page = await b.PostBack(Det1702, new() { ["btnitens"] = "Itens" });
        // The Itens postback answers with a script that opens the item popup, and the popup's URL
        // is read from that script.
        var popup = Regex.Match(page, "window.open\\('(itmcargame.aspx[^']*)'").Groups[1].Value;
        Assert.Equal("itmcargame.aspx?idmov=1702&coligada=1", popup);
        Assert.Contains("<td>1</td><td>01.017</td><td>BLOCO - GRANITO AMARELO ORNAMENTAL</td><td>1703</td><td>M3</td><td>6.0000</td>", await b.Get(popup));
    }

    [Fact]
    public async Task Cargamedet_adds_two_photos_of_the_loading_and_deletes_one()
    {
        var b = await Mestre();
        // fotos starts empty, so the finally block deletes nothing if the upload fails before
        // names are known.
        var fotos = new List<string>();
        try
        {
            await b.Get(Det1702);
            // Both files go in one multipart postback under the FileUpload1 field.
            var page = await b.PostFiles(Det1702, new() { ["UploadButton"] = "Enviar fotos" }, "FileUpload1", ("frente.jpg", Jpg), ("lado.jpg", Jpg));
            // The stored file names are read from the image tags, since the page chooses them.
            fotos = Regex.Matches(page, "src=\"\\.\\./smartgram/fotocargame/([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(2, fotos.Count);
            // Each photo must exist in the photos folder, and the first must be served back with
            // the same bytes.
            Assert.All(fotos, f => Assert.True(File.Exists(Path.Combine(FotosCarga, f))));
            Assert.Equal(Jpg, await b.Http.GetByteArrayAsync("smartgram/fotocargame/" + fotos[0]));

            // Each image is followed by its own delete button; this captures the name of the
            // button after the first photo.
            var apagar = Regex.Match(page, "fotocargame/" + Regex.Escape(fotos[0]) + "\"[^>]*/>\\s*<input type=\"submit\" name=\"([^\"]+)\"").Groups[1].Value;
            page = await b.PostBack(Det1702, new() { [apagar] = "" });
            Assert.DoesNotContain(fotos[0], page);
            Assert.Contains(fotos[1], page);
            // Exactly one of the two names is left in ZSDIMGCARGA.
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM ZSDIMGCARGA WHERE IDMOV=1702 AND ARQUIVO IN (@a, @b)", ("@a", fotos[0]), ("@b", fotos[1])));
            // The deletion is logged with the user and an origin naming the movement.
            Assert.Equal("mestre", Db.Scalar("SELECT USUARIO FROM ZLOGIMGDEL WHERE ARQUIVO=@a AND ORIGEM='Carregamento IdMov 1702'", ("@a", fotos[0])));
        }
        finally
        {
            // Removes both photos and their rows. File.Delete does not throw when a file is
            // already gone.
            foreach (var f in fotos)
            {
                File.Delete(Path.Combine(FotosCarga, f));
                Db.Exec("DELETE FROM ZSDIMGCARGA WHERE ARQUIVO=@a", ("@a", f));
            }
        }
    }

    [Fact]
    public async Task A_photo_of_the_order_shown_on_its_invoice_is_deleted_there()
    {
        var b = await Mestre();
        // Relates order 1701 to invoice 1703 and stores a photo against the order. The invoice's
        // detail page must then show the order's photo and let it be deleted there.
        Db.Exec("INSERT INTO TMOVRELAC VALUES (1, 1701, 1, 1703, GETDATE())");
        Db.Exec("INSERT INTO ZSDIMGCARGA VALUES (1, 1701, 'mestre', GETDATE(), 'do-pedido.jpg')");
        try
        {
            const string nota = "cargamedet.aspx?idmov=1703&order=001701&sub=1&coligada=1";
            var page = await b.Get(nota);
            var apagar = Regex.Match(page, "fotocargame/do-pedido.jpg\"[^>]*/>\\s*<input type=\"submit\" name=\"([^\"]+)\"").Groups[1].Value;
            Assert.DoesNotContain("do-pedido.jpg", await b.PostBack(nota, new() { [apagar] = "" }));
            Assert.Equal(0, Conta("SELECT COUNT(*) FROM ZSDIMGCARGA WHERE ARQUIVO='do-pedido.jpg'"));
        }
        finally
        {
            // Removes the relation, the photo row and its deletion log, so other tests see the
            // seed again.
            Db.Exec("DELETE FROM TMOVRELAC WHERE IDMOVORIGEM=1701 AND IDMOVDESTINO=1703");
            Db.Exec("DELETE FROM ZSDIMGCARGA WHERE ARQUIVO='do-pedido.jpg'");
            Db.Exec("DELETE FROM ZLOGIMGDEL WHERE ARQUIVO='do-pedido.jpg'");
        }
    }

    [Fact]
    public async Task A_user_without_delfotocarga_cannot_delete_a_loading_photo()
    {
        var mestre = await Mestre();
        Db.Exec("INSERT INTO ZSDIMGCARGA VALUES (1, 1702, 'mestre', GETDATE(), 'sem-permissao.jpg')");
        try
        {
            // Gives operador only cargamedet.aspx, so the page opens but the right to delete
            // loading photos is missing.
            Assert.Equal("true", await mestre.Service("postpermis", new() { ["usuario"] = "operador", ["recursos"] = "cargamedet.aspx;", ["context"] = "ZALTATOR" }));
            var operador = new Browser();
            await operador.Login("operador", "operador");
            var page = await operador.Get(Det1702);
            var apagar = Regex.Match(page, "fotocargame/sem-permissao.jpg\"[^>]*/>\\s*<input type=\"submit\" name=\"([^\"]+)\"").Groups[1].Value;
            page = await operador.PostBack(Det1702, new() { [apagar] = "" });
            // The refusal comes back as a script alert, and the photo row stays.
            Assert.Contains("alert('Usuário não possui permissão para excluir imagens do Carregamento !')", page);
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM ZSDIMGCARGA WHERE ARQUIVO='sem-permissao.jpg'"));
        }
        finally
        {
            // An empty resource list removes operador's grants again.
            await mestre.Service("postpermis", new() { ["usuario"] = "operador", ["recursos"] = "", ["context"] = "ZALTATOR" });
            Db.Exec("DELETE FROM ZSDIMGCARGA WHERE ARQUIVO='sem-permissao.jpg'");
        }
    }

    [Fact]
    public async Task The_load_emails_with_the_blocks_and_their_defect_photo_arrive_in_the_local_mailbox()
    {
        var b = await Mestre();
        // Defect photo folder of block 1703. Its file reaches the mail as ParecerBloco_1703.jpg.
        var parecer = Path.Combine(Src, "Imagens", "6a0e1a10-0000-4000-8000-000000001703");
        // Local mailbox folder, where each delivered message is one file.
        var caixa = "/tmp/zaltator/mail/new";
        Directory.CreateDirectory(parecer);
        File.WriteAllBytes(Path.Combine(parecer, "defeito.jpg"), Jpg);
        try
        {
            // A Guid in the subject singles out this message from earlier ones in the same
            // mailbox.
            var assunto = "Carga 1701 " + Guid.NewGuid();
            Assert.Equal("true", await b.Service("SendMail", new() { ["texto"] = "", ["assunto"] = assunto, ["destinatarios"] = "buyer@stone.test", ["codcoligada"] = "1", ["idcarga"] = "1701" }));
            var mail = Directory.GetFiles(caixa).Select(File.ReadAllText).Single(m => m.Contains("Subject: " + assunto));
            Assert.Contains("To: buyer@stone.test", mail);
            Assert.Contains("ParecerBloco_1703.jpg", mail);
            // Quoted-printable soft line breaks, an = at a line end, are removed so the long line
            // can be matched whole.
            Assert.Contains("Bloco 1703 - BLOCO - GRANITO AMARELO ORNAMENTAL - 6.0000 m3", Regex.Replace(mail, "=\r?\n", ""));

            // The notice mail is the one file that appears after the call, found as the difference
            // from this listing.
            var antes = Directory.GetFiles(caixa);
            Assert.Equal("true", await b.Http.GetStringAsync("singledit.aspx?get=sendmailcarga&idcarga=1701"));
            var aviso = File.ReadAllText(Directory.GetFiles(caixa).Except(antes).Single());
            Assert.Contains("From: \"ZaltaTor\" <zaltator@localhost>", aviso);
            Assert.Contains("Subject: Carregamento", aviso);
        }
        finally
        {
            Directory.Delete(parecer, true);
        }
    }

    [Fact]
    public async Task An_order_posted_as_ordermiedit_does_is_loaded_and_invoiced_through_the_ERP()
    {
        var b = await Mestre();
        // Physical balance of lot 1704 before the invoice, to check later that exactly 4.5 was
        // taken from it.
        var saldo = Convert.ToDecimal(Db.Scalar("SELECT SALDOFISICO2 FROM TLOTEPRDLOC WHERE CODCOLIGADA=1 AND IDLOTE=1704"));
        // The answer is the new movement id, digits only.
        var pedido = await Pedido(b, "1704");
        Assert.Matches("^\\d+$", pedido);
        // The order opens with status A and gets a number assigned.
        Assert.Equal("A", Db.Scalar("SELECT STATUS FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@i AND CODTMV='2.1.01' AND CODCFO='C00017' AND NUMEROMOV<>''", ("@i", pedido)));
        // An open order is listed on eletrload.aspx.
        Assert.Contains("detmovprd.aspx?idmov=" + pedido + "'", await b.Get("eletrload.aspx"));

        var carga = (await Carga(b, "<Bloco><IdLote>1704</IdLote><IdMov>" + pedido + "</IdMov><NSeq>1</NSeq></Bloco>")).Split(';')[1];
        // Invoices the order on the load. The @ markers in the XML are left for the service to
        // fill, and the emission date checked below must be today. The answer is "1".
        Assert.Equal("1", await b.Service("FaturaMov2", new()
        {
            ["user"] = "MESTRE", ["codcoligada"] = "1", ["idmovlist"] = pedido, ["idcarga"] = carga,
            ["xml"] = "<MovFaturamentoProcParams><CodColigada>@CODCOLIGADA</CodColigada><CodFilial>@CODFILIAL</CodFilial><CodTmvOrigem>@codtmvorigem</CodTmvOrigem>" +
                "<CodTmvDestino>@codtmvdestino</CodTmvDestino><DataEmissao>@database</DataEmissao><IdMov>" + pedido + "</IdMov></MovFaturamentoProcParams>"
        }));
        // The invoice is found through the relation from the order to its destination movement.
        var nota = Convert.ToInt32(Db.Scalar("SELECT IDMOVDESTINO FROM TMOVRELAC WHERE CODCOLORIGEM=1 AND IDMOVORIGEM=@i", ("@i", pedido)));
        Assert.Equal("2.2.02", Db.Scalar("SELECT CODTMV FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@n", ("@n", nota)));
        Assert.Equal(1, Conta("SELECT COUNT(*) FROM TITMMOV WHERE CODCOLIGADA=1 AND IDMOV=@n AND IDPRD=1701 AND QUANTIDADE=4.5", ("@n", nota)));
        Assert.Equal(1, Conta("SELECT COUNT(*) FROM TITMLOTEPRD WHERE CODCOLIGADA=1 AND IDMOV=@n AND IDLOTE=1704", ("@n", nota)));
        Assert.Equal(DateTime.Today, Convert.ToDateTime(Db.Scalar("SELECT DATAEMISSAO FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@n", ("@n", nota))));
        // The lot's balance must have dropped by exactly the 4.5 invoiced.
        Assert.Equal(saldo - 4.5m, Convert.ToDecimal(Db.Scalar("SELECT SALDOFISICO2 FROM TLOTEPRDLOC WHERE CODCOLIGADA=1 AND IDLOTE=1704")));
        // The invoiced order becomes F and leaves the eletrload list.
        Assert.Equal("F", Db.Scalar("SELECT STATUS FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@i", ("@i", pedido)));
        Assert.DoesNotContain("detmovprd.aspx?idmov=" + pedido + "'", await b.Get("eletrload.aspx"));
        Assert.Contains("NOTA FISCAL DE VENDA", await b.Get("detmovprd.aspx?idmov=" + nota));
    }

    [Fact]
    public async Task ConcluirMov_concludes_an_order_and_DeletaMov_deletes_another_and_reports_a_movement_that_is_not_there()
    {
        var b = await Mestre();
        // Both orders take lot 1704, the same lot as the invoicing test.
        var concluir = await Pedido(b, "1704");
        var excluir = await Pedido(b, "1704");
        // a mistyped id fails alone: the order after it is still concluded
        var c = await b.Service("ConcluirMov", new() { ["user"] = "MESTRE", ["codcoligada"] = "1", ["idmov"] = "1O;" + concluir + ";" });
        Assert.StartsWith("Erro ao Concluir Movimento ID 1O: ", c);
        // Results for each id are concatenated in the order given, each ending in a newline.
        Assert.EndsWith("\nMovimento ID " + concluir + " CONCLUÍDO com sucesso \n", c);
        Assert.Equal("F", Db.Scalar("SELECT STATUS FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@i", ("@i", concluir)));
        // Concluding moves the 4.5 from QUANTIDADE to QUANTIDADECONCLUIDA.
        Assert.Equal(1, Conta("SELECT COUNT(*) FROM TITMMOV WHERE CODCOLIGADA=1 AND IDMOV=@i AND QUANTIDADE=0 AND QUANTIDADECONCLUIDA=4.5", ("@i", concluir)));

        // DeletaMov takes a semicolon-separated list. 999999 does not exist, and only that id
        // reports an error.
        var r = await b.Service("DeletaMov", new() { ["user"] = "MESTRE", ["codcoligada"] = "1", ["idmov"] = excluir + ";999999" });
        Assert.Contains("Movimento ID " + excluir + " excluído com sucesso \n", r);
        Assert.Contains("Erro ao excluir Movimento ID 999999: ", r);
        Assert.Equal(0, Conta("SELECT COUNT(*) FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@i", ("@i", excluir)));
        // The order's lot rows must be gone along with its header.
        Assert.Equal(0, Conta("SELECT COUNT(*) FROM TITMLOTEPRD WHERE CODCOLIGADA=1 AND IDMOV=@i", ("@i", excluir)));
    }

    [Fact]
    public async Task Wsmov_saves_the_posted_movement_in_the_ERP()
    {
        var b = await Mestre();
        // A Guid in OBSERVACAO identifies the inserted movement.
        var marca = "wsmov " + Guid.NewGuid();
        // wsmov takes the movement XML as the raw request body, not as form fields.
        var answer = await b.Http.PostAsync("singledit.aspx?get=wsmov", new StringContent("<MovMovimento><TMOV><CODCOLIGADA>1</CODCOLIGADA><IDMOV>-1</IDMOV><CODFILIAL>1</CODFILIAL>" +
            "<CODTMV>2.1.01</CODTMV><STATUS>A</STATUS><CODCFO>C00017</CODCFO><CODCOLCFO>1</CODCOLCFO><OBSERVACAO>" + marca + "</OBSERVACAO></TMOV></MovMovimento>"));
        // The answer is a JSON string, quotes included.
        Assert.Equal("\"retorno:ok\"", await answer.Content.ReadAsStringAsync());
        Assert.Equal("mestre", Db.Scalar("SELECT USUARIOCRIACAO FROM TMOV WHERE CODCOLIGADA=1 AND CODTMV='2.1.01' AND OBSERVACAO=@o", ("@o", marca)));
    }

    [Fact]
    public async Task Vincdocpos_attaches_a_document_to_the_shipped_invoice_and_removes_it()
    {
        var b = await Mestre();
        const string url = "vincdocpos.aspx?numeromov=001701";
        var pasta = Path.Combine(Src, "Documentos", "1703");
        try
        {
            // A request without login must end on login.aspx.
            Assert.EndsWith("/login.aspx", (await new Browser().Http.GetAsync(url)).RequestMessage.RequestUri.AbsolutePath);
            var pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 romaneio");
            // An unknown movement number shows no invoice on a plain GET and again on an upload
            // attempt.
            Assert.Contains("Nenhuma nota fiscal encontrada.", await b.Get("vincdocpos.aspx?numeromov=999999"));
            Assert.Contains("Nenhuma nota fiscal encontrada.", await b.PostFiles("vincdocpos.aspx?numeromov=999999", new() { ["numerobloco"] = "999999", ["Submit1"] = "Anexar" }, "File1", ("romaneio.pdf", pdf)));
            Assert.Contains("<td>1703</td><td>001701</td><td>2.2.02</td>", await b.Get(url));
            // The field numerobloco carries the movement number. The file lands under
            // Documentos/1703, named by the invoice id.
            var page = await b.PostFiles(url, new() { ["numerobloco"] = "001701", ["Submit1"] = "Anexar" }, "File1", ("romaneio.pdf", pdf));
            Assert.Contains("href='Documentos/1703/romaneio.pdf'>romaneio.pdf</a>", page);
            Assert.Equal("mestre", Db.Scalar("SELECT USUARIO FROM ZANEXOS WHERE CODCOLIGADA=1 AND IDMOV=1703 AND DESCRICAO='romaneio.pdf'"));
            Assert.Equal(pdf, await b.Http.GetByteArrayAsync("Documentos/1703/romaneio.pdf"));

            // The Excluir button's name is generated, so it is read from the page.
            var excluir = Regex.Match(page, "<input type=\"submit\" name=\"([^\"]+)\" value=\"Excluir\"").Groups[1].Value;
            page = await b.PostBack(url, new() { [excluir] = "Excluir" });
            Assert.Contains("Nenhum documento anexado.", page);
            Assert.Equal(0, Conta("SELECT COUNT(*) FROM ZANEXOS WHERE IDMOV=1703"));
        }
        finally
        {
            // Removes the invoice's document folder, which exists only when the upload got that
            // far.
            if (Directory.Exists(pasta)) Directory.Delete(pasta, true);
        }
    }

    /// <summary>
    /// A fixed NFe authorisation lot, id 1703, in a SOAP 1.2 envelope, posted unchanged by both
    /// geraNFe tests.
    /// </summary>
    const string LoteNFe = "<soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Body><nfeDadosMsg xmlns=\"http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao\">" +
        "<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\"><idLote>1703</idLote><indSinc>0</indSinc><NFe><infNFe Id=\"NFe35\" versao=\"3.10\" /></NFe></enviNFe>" +
        "</nfeDadosMsg></soap12:Body></soap12:Envelope>";

    [Fact]
    public async Task GeraNFe_posts_the_lot_to_the_tax_authority_and_answers_its_receipt()
    {
        var b = await Mestre();
        var r = await b.Service("geraNFe", new() { ["xml"] = LoteNFe });
        // The receipt must carry status 103 and a 15-digit receipt number.
        Assert.Contains("<cStat>103</cStat><xMotivo>Lote recebido com sucesso</xMotivo>", r);
        Assert.Matches("<nRec>\\d{15}</nRec>", r);
    }

    [Fact]
    public async Task GeraNFe_answers_its_third_call()
    {
        var b = await Mestre();
        // Two earlier calls in the same session must not keep the third from getting status 103.
        await b.Service("geraNFe", new() { ["xml"] = LoteNFe });
        await b.Service("geraNFe", new() { ["xml"] = LoteNFe });
        Assert.Contains("<cStat>103</cStat>", await b.Service("geraNFe", new() { ["xml"] = LoteNFe }));
    }
}
