/*
 * Runs the block pages as the logged-in user that Mestre returns: the labels report, the tax file
 * from blk, block replication to the second company, and block entry through an ERP movement.
 * NewBlock creates a block of product 902 the way a user does and returns its IDLOTE. Novo makes a
 * random block number, so tests rarely share one. The labels and blk tests read the seed's block
 * and order; the other tests use only blocks they make themselves.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Labels, the tax file, block replication and block entry: labels001, blk, replblocks with ReplicaBlocos,
/// inblockapp with PostMovtoBlocoApp. The seed's order 000900/24 sawed block 1900 into three slabs in February 2024.</summary>
public class LabelsBlkReplicaTests
{
    static async Task<Browser> Mestre()
    {
        var b = new Browser();
        await b.Login();
        return b;
    }

    /// <summary>A block of product 902 entered through newlotes, as a user does; gives its IDLOTE.</summary>
    static async Task<int> NewBlock(Browser b, string bloco)
    {
        await b.Get("newlotes.aspx");
        await b.PostBack("newlotes.aspx", new()
        {
            ["produto"] = "902", ["statuslote"] = "1", ["bloco"] = bloco, ["sequenciallotes"] = "1", ["qtdund"] = "1", ["padrao1"] = "", ["padrao2"] = "", ["padrao3"] = "",
            ["frentematerial"] = "F1", ["dpLocal"] = "P1", ["compbruto"] = "3", ["altbruta"] = "2", ["largbruta"] = "1.5", ["totalbruto"] = "9",
            ["compliq"] = "2.9", ["altliq"] = "1.9", ["largliq"] = "1.4", ["totaliq"] = "7.714", ["btngerar"] = "Gerar lotes"
        });
        // The block is found again by its number, RGLOTE, in company 1.
        return Convert.ToInt32(Db.Scalar("SELECT IDLOTE FROM ZLOTEPRDCOMPL WHERE RGLOTE=@r AND CODCOLIGADA=1", ("@r", bloco)));
    }

    /// <summary>
    /// Appends a random six-digit number, from 100000 to 999999, to the prefix.
    /// </summary>
    static string Novo(string prefixo) => prefixo + Random.Shared.Next(100000, 999999);

    [Fact]
    public async Task Labels001_shows_the_labels_of_the_three_slabs_of_a_block()
    {
        var b = await Mestre();
        var page = await b.Get("labels001.aspx?bloco=1900");
        // Only the ReportViewer1 table is searched. Singleline lets . cross lines, and the lazy
        // .*? stops at that table's first closing tag.
        var table = Regex.Match(page, "<table[^>]*id=\"ReportViewer1\".*?</table>", RegexOptions.Singleline).Value;
        // There are exactly three labels, one per slab numbered 1900.0x; the row for 1900.03 shows
        // the product, the block, COMERCIAL and 2.8000.
        Assert.Equal(3, Regex.Matches(table, "<td>1900\\.0\\d</td>").Count);
        Assert.Contains("<td>1900.03</td><td>BRUTA GRANITO BRANCO SIENA 2CM</td><td>1900</td><td>COMERCIAL</td><td>2.8000</td>", table);
    }

    [Fact]
    public async Task Blk_refuses_empty_dates_and_writes_K200_K230_K235_of_a_month_with_a_concluded_order()
    {
        var b = await Mestre();
        await b.Get("blk.aspx");
        var page = await b.PostBack("blk.aspx", new() { ["dtinicial"] = "", ["dtfinal"] = "", ["btndf"] = "Gerar arquivo" });
        Assert.Contains("toastr.warning('Informe as Datas !');", page);
        // No file is opened when the dates are refused.
        Assert.DoesNotContain("window.open", page);

        page = await b.PostBack("blk.aspx", new() { ["dtinicial"] = "01/02/2024", ["dtfinal"] = "29/02/2024", ["btndf"] = "Gerar arquivo" });
        // The file's address is taken from the window.open script, leaving the leading backslash
        // outside the capture.
        var arquivo = Regex.Match(page, @"window.open\('\\([^']+)'\)").Groups[1].Value;
        Assert.Equal("Logs//ZaltaTorBlocoK_mestre.txt", arquivo);
        // For the month, the file holds K001, then K100 with the period, two K200 stock lines on
        // its last day, the order's K230, two K235 consumptions, and K990 with 8, the count of all
        // lines from K001 to K990. The first two lines end in CRLF and the rest in LF, and the
        // comparison is exact.
        Assert.Equal("|K001|0|\r\n|K100|01022024|29022024|\r\n|K200|29022024|02.971|15,4800|0|\n|K200|29022024|09.001|350,0000|0|\n" +
            "|K230|05022024|06022024|000900/24|02.971|15,4800|\n|K235|05022024|09.001|150,0000|\n|K235|05022024|09.002|4,0000|\n|K990|8|",
            await b.Http.GetStringAsync(arquivo));
        // A period ending on the order's last day still holds its K230. The file name is fixed per
        // user, so the same address serves the new file.
        await b.PostBack("blk.aspx", new() { ["dtinicial"] = "01/02/2024", ["dtfinal"] = "06/02/2024", ["btndf"] = "Gerar arquivo" });
        Assert.Contains("|K230|05022024|06022024|000900/24|02.971|15,4800|\n", await b.Http.GetStringAsync(arquivo));
    }

    [Fact]
    public async Task Replblocks_copies_two_blocks_to_the_second_company_where_blocks_finds_them()
    {
        var b = await Mestre();
        string b1 = Novo("R"), b2 = Novo("R");
        int id1 = await NewBlock(b, b1), id2 = await NewBlock(b, b2);
        // The first new block is offered as a selectable row on replblocks.
        Assert.Contains("class=\"sel\" value='" + id1 + "'", await b.Get("replblocks.aspx"));

        // The blocks go as a parenthesised list of IDLOTEs from company 1 to company 2, with the
        // stock date as yyyymmdd.
        Assert.Equal("true", await b.Service("ReplicaBlocos", new()
        {
            ["usuario"] = "MESTRE", ["coligadaorigem"] = "1", ["coligadadestino"] = "2", ["blocos"] = "(" + id1 + "," + id2 + ")", ["dataestoque"] = "20240301"
        }));
        // In company 2, each copy keeps its origin IDLOTE, has CODORDEM Replica, status 1 and the
        // same block number. The join also requires the copy's TLOTEPRDCOMPL row.
        foreach (var (rg, id) in new[] { (b1, id1), (b2, id2) })
            Assert.Equal(id + ";Replica;1;" + rg, Db.Scalar("SELECT CAST(Z.IDLOTEORIGEM AS VARCHAR)+';'+Z.CODORDEM+';'+CAST(T.IDSTATUS AS VARCHAR)+';'+T.NUMLOTE FROM ZLOTEPRDCOMPL Z JOIN TLOTEPRD T ON T.IDLOTE=Z.IDLOTE AND T.CODCOLIGADA=Z.CODCOLIGADA JOIN TLOTEPRDCOMPL C ON C.IDLOTE=Z.IDLOTE AND C.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.CODCOLIGADA=2 AND Z.RGLOTE=@r", ("@r", rg)));
        try
        {
            // Switching the session to company 2 lets blocks.aspx search there.
            await b.Get("Default.aspx?colig=2&codfilial=1");
            await b.Get("blocks.aspx");
            var page = await b.PostBack("blocks.aspx", new() { ["input_num_bloco"] = b2, ["input_material"] = "", ["btnfiltro"] = "Buscar" });
            Assert.Contains("<td>" + b2 + "</td><td>GRANITO PRETO SAO GABRIEL</td>", page);
        }
        finally
        {
            // This runs even when the search fails, putting the session back on company 1.
            await b.Get("Default.aspx?colig=1&codfilial=1");
        }
    }

    [Fact]
    public async Task Inblockapp_enters_a_block_in_stock_through_an_ERP_movement_shown_with_the_block()
    {
        var b = await Mestre();
        string bloco = Novo("E");
        int id = await NewBlock(b, bloco);
        Assert.Contains("var coligada = '1', filial = '1';", await b.Get("inblockapp.aspx"));
        // The XML keeps @CODCOLIGADA, @CODFILIAL, IDPRDITEM and QTDITEM as written, yet the stored
        // movement later shows company 1 and product 902. The lot part names the new block, its
        // product and its 7.714 volume.
        string xml = "<MovMovimento><TMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>01</CODLOC>" +
            "<CODTMV>1.1.01</CODTMV><TIPO>P</TIPO><STATUS>A</STATUS><DATAEMISSAO>2026-12-13T00:00:00</DATAEMISSAO><DATAMOVIMENTO>2026-12-13T00:00:00</DATAMOVIMENTO></TMOV>" +
            "<TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>1</NSEQITMMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>01</CODLOC>" +
            "<IDPRD>IDPRDITEM</IDPRD><QUANTIDADE>QTDITEM</QUANTIDADE></TITMMOV><TITMLOTEPRDZ><IDLOTE>" + id + "</IDLOTE><QUANTIDADE2>7.714</QUANTIDADE2><IDPRD>902</IDPRD>" +
            "<BLOCO>" + bloco + "</BLOCO></TITMLOTEPRDZ></MovMovimento>";
        var answer = await b.Service("PostMovtoBlocoApp", new() { ["user"] = "MESTRE", ["xml"] = xml, ["codcoligada"] = "1", ["idmov"] = "-1", ["filial"] = "1" });
        // The answer must start with this block's success text. The captured IdMov is empty when
        // there is no match, and NotEqual catches that.
        var idmov = Regex.Match(answer, "^Bloco " + bloco + " Incluído com Sucesso - Movimento IdMov (\\d+)").Groups[1].Value;
        Assert.NotEqual("", idmov);
        // The movement has type 1.1.01, location 01, product 902, and QUANTIDADE2 7.7140 for this
        // block's lot.
        Assert.Equal("1.1.01;01;902;7.7140", Db.Scalar("SELECT M.CODTMV+';'+I.CODLOC+';'+CAST(I.IDPRD AS VARCHAR)+';'+CAST(L.QUANTIDADE2 AS VARCHAR) FROM TMOV M JOIN TITMMOV I ON I.IDMOV=M.IDMOV AND I.CODCOLIGADA=M.CODCOLIGADA JOIN TITMLOTEPRD L ON L.IDMOV=M.IDMOV AND L.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODCOLIGADA=1 AND M.IDMOV=@m AND L.IDLOTE=@l", ("@m", idmov), ("@l", id)));
        // The block's edit page lists the movement, and the block list then finds the block with
        // its material.
        Assert.Contains("<td>" + idmov + "</td>", await b.Get("loteeditbloco.aspx?idlote=" + id + "&colig=1"));
        await b.Get("blocks.aspx");
        Assert.Contains("<td>" + bloco + "</td><td>GRANITO PRETO SAO GABRIEL</td>", await b.PostBack("blocks.aspx", new() { ["input_num_bloco"] = bloco, ["input_material"] = "", ["btnfiltro"] = "Buscar" }));
    }
}
