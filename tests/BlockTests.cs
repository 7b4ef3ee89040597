/*
 * Exercises the block stock pages on the seeded blocks: searches, the detail page with its photo
 * gallery, the movement popup, the technical opinion and the online order list. Photos of block
 * 1002 are posted as multipart forms that copy the page's hidden fields, and they land in a folder
 * under src/Imagens named by the block's guid. The photo tests delete that folder in finally, so
 * reruns start without photos. Permission checks use a second browser logged in as operador, whose
 * resources are granted and then reset through postpermis.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Blocks in stock (seed-6.sql: blocks 1001 and 1002 of Branco Dallas, 2001 of Preto São Gabriel).</summary>
public class BlockTests
{
    const string Guid1002 = "6a0e1a10-0000-4000-8000-000000000902";
    /// <summary>
    /// Detail URL of block 1002, with its lot id and guid, as the invblock.aspx list links it.
    /// </summary>
    const string Det1002 = "invblockdet.aspx?idlote=902&block=1002&coligada=1&guid=" + Guid1002;
    /// <summary>
    /// Four levels up from the test binaries, then src/Imagens/&lt;guid&gt;, is where the site
    /// stores block 1002's photos.
    /// </summary>
    static readonly string Fotos1002 = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/Imagens", Guid1002));

    static async Task<Browser> Mestre()
    {
        var b = new Browser();
        await b.Login();
        return b;
    }

    /// <summary>Posts the page's form as multipart/form-data with the upload button and the photos under FileUpload1.</summary>
    static async Task<string> Upload(Browser b, string url, params string[] names)
    {
        var form = new MultipartFormDataContent();
        // Copies every hidden input, with its value HTML-decoded, so the upload posts back with
        // the page's state.
        foreach (Match m in Regex.Matches(b.Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        // Form field names come from b.Name, which the uploader and every photo part use.
        form.Add(new StringContent("Enviar fotos"), b.Name("UploadButton"));
        foreach (var name in names)
            form.Add(new ByteArrayContent(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }), b.Name("FileUpload1"), name);
        // Stores the response in b.Page so the next helpers and postbacks read the gallery it
        // shows.
        b.Page = await (await b.Http.PostAsync(url, form)).Content.ReadAsStringAsync();
        return b.Page;
    }

    static string DeleteButton(string page, string file) =>
        Regex.Match(page, "src=\"Imagens/[^\"]*/" + Regex.Escape(file) + "\"[^>]*/>\\s*<input type=\"submit\" name=\"([^\"]+)\"").Groups[1].Value;

    [Fact]
    public async Task Blocks_finds_a_block_by_number_and_by_material_and_a_short_number_falls_back_to_the_material()
    {
        var b = await Mestre();
        await b.Get("blocks.aspx");
        var page = await b.PostBack("blocks.aspx", new() { ["input_num_bloco"] = "1001", ["input_material"] = "", ["btnfiltro"] = "Buscar" });
        Assert.Contains("<td>1001</td>", page);
        Assert.DoesNotContain("<td>1002</td>", page);
        // A number this short is not used as a filter: 1001 and 1002 begin with "10", yet only the
        // material match 2001 is listed.
        page = await b.PostBack("blocks.aspx", new() { ["input_num_bloco"] = "10", ["input_material"] = "preto", ["btnfiltro"] = "Buscar" });
        Assert.Contains("<td>2001</td><td>GRANITO PRETO SAO GABRIEL</td>", page);
        Assert.DoesNotContain("<td>1001</td>", page);
    }

    [Fact]
    public async Task Invblock_finds_blocks_by_material_and_opens_the_detail_of_one()
    {
        var b = await Mestre();
        await b.Get("invblock.aspx");
        var page = await b.PostBack("invblock.aspx", new() { ["input_coligada"] = "1", ["input_num_bloco"] = "", ["input_material"] = "dallas", ["btnfiltro"] = "Buscar" });
        Assert.Contains(">1001</a>", page);
        Assert.DoesNotContain(">2001</a>", page);
        // The detail link for block 1002 must be exactly Det1002, the URL the photo tests use.
        var link = Regex.Match(page, "href='(invblockdet.aspx[^']*block=1002[^']*)'").Groups[1].Value;
        Assert.Equal(Det1002, link);
        var det = await b.Get(link);
        Assert.Contains("<span id=\"lbl\">1002</span>", det);
        Assert.Contains("Material: GRANITO BRANCO DALLAS | Lote: 1002 | Status: DISPONIVEL | Qualidade: COMERCIAL", det);
    }

    [Fact]
    public async Task Invblockdet_shows_two_uploaded_photos_in_the_gallery_and_deletes_one()
    {
        var b = await Mestre();
        try
        {
            await b.Get(Det1002);
            var page = await Upload(b, Det1002, "frente.jpg", "lado.jpg");
            Assert.Contains("/frente.jpg\"", page);
            Assert.Contains("/lado.jpg\"", page);
            // Posting the delete button's name removes that photo from the gallery.
            page = await b.PostBack(Det1002, new() { [DeleteButton(page, "frente.jpg")] = "" });
            Assert.DoesNotContain("/frente.jpg\"", page);
            Assert.Contains("/lado.jpg\"", page);
            // Only lado.jpg is left in the block's folder, and the deletion is logged with the
            // user and the block's origin text.
            Assert.Equal(new[] { "lado.jpg" }, Directory.GetFiles(Fotos1002).Select(Path.GetFileName));
            Assert.Equal("mestre", Db.Scalar("SELECT USUARIO FROM ZLOGIMGDEL WHERE ARQUIVO LIKE @a AND ORIGEM=@o", ("@a", "%" + Guid1002 + "%frente.jpg"), ("@o", "Bloco 1002 - Idlote 902")));
        }
        finally
        {
            if (Directory.Exists(Fotos1002)) Directory.Delete(Fotos1002, true);
        }
    }

    [Fact]
    public async Task A_user_without_delfotobloco_cannot_delete_a_photo()
    {
        var mestre = await Mestre();
        // The photo is written straight into the folder, so this test does not depend on the
        // upload.
        Directory.CreateDirectory(Fotos1002);
        File.WriteAllBytes(Path.Combine(Fotos1002, "trinca.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
        try
        {
            // Gives operador only invblockdet.aspx, enough to open the page but not delfotobloco;
            // finally resets the resources to empty.
            Assert.Equal("true", await mestre.Service("postpermis", new() { ["usuario"] = "operador", ["recursos"] = "invblockdet.aspx;", ["context"] = "ZALTATOR" }));
            var operador = new Browser();
            await operador.Login("operador", "operador");
            var page = await operador.Get(Det1002);
            page = await operador.PostBack(Det1002, new() { [DeleteButton(page, "trinca.jpg")] = "" });
            // The refusal comes back as a script alert, and the file stays on disk.
            Assert.Contains("alert('Usuário não possui permissão para excluir imagens dos Blocos !')", page);
            Assert.True(File.Exists(Path.Combine(Fotos1002, "trinca.jpg")));
        }
        finally
        {
            await mestre.Service("postpermis", new() { ["usuario"] = "operador", ["recursos"] = "", ["context"] = "ZALTATOR" });
            Directory.Delete(Fotos1002, true);
        }
    }

    [Fact]
    public async Task The_movements_button_opens_the_popup_that_lists_the_blocks_movements()
    {
        var b = await Mestre();
        await b.Get("invblockdet.aspx?idlote=901&block=1001&coligada=1&guid=6a0e1a10-0000-4000-8000-000000000901");
        var page = await b.PostBack("invblockdet.aspx?idlote=901&block=1001&coligada=1&guid=6a0e1a10-0000-4000-8000-000000000901", new() { ["btnmovimento"] = "Movimentos" });
        // The button answers with a window.open script; its URL is the popup listing the lot's
        // movements.
        var popup = Regex.Match(page, "window.open\\('(lismovblock.aspx[^']*)'").Groups[1].Value;
        Assert.Equal("lismovblock.aspx?idlote=901&coligada=1", popup);
        var list = await b.Get(popup);
        // Each movement row links its id to listlotesmov.aspx and shows its number, type and date
        // with time.
        Assert.Contains("<td><a href=\"listlotesmov.aspx?idmov=902\">902</a></td><td>000902</td><td>2.2.01</td><td>08/01/2024 14:00</td>", list);
        Assert.Contains("<td><a href=\"listlotesmov.aspx?idmov=901\">901</a></td><td>000901</td><td>1.1.01</td><td>05/01/2024 09:30</td>", list);
    }

    [Fact]
    public async Task Parecertec_shows_the_blocks_data_and_opinion()
    {
        var b = await Mestre();
        var page = await b.Get("parecertec.aspx?idlote=903&block=2001&coligada=1&guid=6a0e1a10-0000-4000-8000-000000000903");
        Assert.Contains("Parecer técnico - Bloco <span id=\"lbl\">2001</span>", page);
        Assert.Contains("Material: GRANITO PRETO SAO GABRIEL | Lote: 2001", page);
        Assert.Contains("Parecer: Pequena quebra num canto.", page);
    }

    [Fact]
    public async Task Pedonline_lists_the_available_blocks_with_the_colour_bands_of_the_company()
    {
        var b = await Mestre();
        var page = await b.Get("pedonline.aspx");
        // The company's colour band limits are written into the page as script variables.
        Assert.Contains("var faixa1=6; var faixa2=8; var faixa3=10;", page);
        Assert.Contains("<td>1001</td><td>GRANITO BRANCO DALLAS</td>", page);
        // Block volumes are shown in m3 cells with four decimals.
        Assert.Contains("<td class=\"m3\">10.0130</td>", page);
        Assert.Contains("<td class=\"m3\">5.6000</td>", page);
    }
}
