/*
 * Drives the bundle pages and services end to end through a logged-in Browser and checks the
 * results in the database through Db. Each test makes its own bundle codes with Code, so every run
 * gets fresh bundles. It fills them with Save and reads the stored slab count and area back with
 * Totals. The seed slabs 1611 to 1616 are shared between tests, so each test uses different ones.
 * The move test relies on upbundles recomputing the totals that a move leaves stale.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Bundles, on the seed's polished slabs 1611-1616 of block 1601 (1601.01-1601.06).</summary>
public class BundleTests
{
    /// <summary>
    /// Opens a new session and logs in with Login's defaults, so no test shares cookies or page
    /// state with another.
    /// </summary>
    static async Task<Browser> Mestre()
    {
        var b = new Browser();
        await b.Login();
        return b;
    }

    /// <summary>
    /// The prefix plus the first six hex digits of a new Guid in upper case; for example "C" and
    /// "3f9a1b..." give "C3F9A1B".
    /// </summary>
    static string Code(string prefix) => prefix + Guid.NewGuid().ToString("N")[..6].ToUpper();

    static int Int(string sql, params (string, object)[] args) => Convert.ToInt32(Db.Scalar(sql, args));

    /// <summary>Saves a bundle as bundlecreate (NEW=true) and bundleprod (NEW=false) post it to SaveRecord "BundleDataServer".</summary>
    static Task<string> Save(Browser b, string bundle, bool nova, string pesobruto, string pesoliquido, params int[] lots) =>
        b.Service("SaveRecord", new()
        {
            ["dataserver"] = "BundleDataServer", ["context"] = "MESTRE;NEW=" + nova.ToString().ToLower(),
            ["xmldata"] = $"<NewDataSet><ZCAVALETE><CODCAVALETE>{bundle}</CODCAVALETE><PESOBRUTO>{pesobruto}</PESOBRUTO><PESOLIQUIDO>{pesoliquido}</PESOLIQUIDO><OBSERVACAO>teste</OBSERVACAO>"
                + "<CODCLASSIFICACAO>A</CODCLASSIFICACAO><CODLOCCAVALETE>CP01</CODLOCCAVALETE></ZCAVALETE>" + string.Concat(lots.Select(l => $"<ZLOTEPRDCOMPL><IDLOTE>{l}</IDLOTE></ZLOTEPRDCOMPL>")) + "</NewDataSet>"
        });

    /// <summary>
    /// Reads QTDEMAXLOTES and TOTALM2 as one "count;area" string, so a single assertion checks
    /// both.
    /// </summary>
    static string Totals(string bundle) => (string)Db.Scalar("SELECT CAST(QTDEMAXLOTES AS VARCHAR)+';'+CAST(TOTALM2 AS VARCHAR) FROM ZCAVALETE WHERE CODCAVALETE=@c", ("@c", bundle));

    [Fact]
    public async Task A_bundle_is_created_with_three_slabs_that_leave_the_free_list_and_a_lighter_gross_weight_is_refused()
    {
        var b = await Mestre();
        Assert.Contains("Novo cavalete", await b.Get("bundlecreate.aspx"));
        Assert.EndsWith("/login.aspx", (await new Browser().Http.GetAsync("bundlecreate.aspx")).RequestMessage.RequestUri.AbsolutePath);
        string bundle = Code("C");
        // A gross weight of 800 below the net weight of 850 must be refused with exactly this
        // message, trailing space included. The count below then proves nothing was written.
        Assert.Equal("Erro: Peso Bruto não pode ser menor que o Peso Líquido ", await Save(b, bundle, true, "800", "850", 1611));
        Assert.Equal(0, Int("SELECT COUNT(*) FROM ZCAVALETE WHERE CODCAVALETE=@c", ("@c", bundle)));

        // With gross 900.5 not below net 850, the same code is accepted. Three slabs give a count
        // of 3 and an area of 14.4480.
        Assert.Equal("true", await Save(b, bundle, true, "900.5", "850", 1611, 1612, 1613));
        Assert.Equal("3;14.4480", Totals(bundle));
        Assert.Equal(3, Int("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE CODCAVALETE=@c AND IDLOTE IN (1611,1612,1613)", ("@c", bundle)));
        // Each slab that joins the bundle leaves one ZLOGLOTEPRD row whose new CODCAVALETE value
        // is this bundle.
        Assert.Equal(3, Int("SELECT COUNT(*) FROM ZLOGLOTEPRD WHERE CAMPO='CODCAVALETE' AND VALORATUAL=@c", ("@c", bundle)));
        await b.Get("listslabs.aspx");
        // The GET loads the search form that PostBack then submits. Slab 1611, now in a bundle,
        // must no longer appear among the listed slabs of block 1601.
        Assert.DoesNotContain("data-idlote='1611'", await b.PostBack("listslabs.aspx", new() { ["input_bloco"] = "1601", ["btnbuscacustomer"] = "Buscar" }));

        var list = await b.Http.GetStringAsync("singledit.aspx?get=BundleDataServer&ativo=1&filter=" + bundle);
        Assert.Matches($"\"CODCAVALETE\":\"{bundle}\".*\"BLOCK\":\"1601\"", list);
        var det = await b.Get("bundledet.aspx?bundle=" + bundle);
        // The detail page must show exactly the slabs 1611, 1612 and 1613 and report the count 3.
        Assert.Equal(3, Regex.Matches(det, "class=\"chapa\" data-idlote='161[123]'").Count);
        Assert.Contains("<span id=\"qtdchapas\">3</span>", det);
    }

    [Fact]
    public async Task A_slab_moves_to_another_bundle_and_upbundles_recomputes_the_totals_of_the_one_it_left()
    {
        var b = await Mestre();
        string a = Code("A"), other = Code("B");
        Assert.Equal("true", await Save(b, a, true, "500", "450", 1614, 1615));
        // addbundle creates the second bundle empty, which Totals reads as 0 and 0.0000.
        await b.Http.GetStringAsync("singledit.aspx?get=addbundle&bundle=" + other);
        Assert.Equal("0;0.0000", Totals(other));

        // Saving the existing bundle with NEW=false and slab 1615 moves that slab out of the first
        // bundle. The log row below records the old and new bundle codes.
        Assert.Equal("true", await Save(b, other, false, "300", "250", 1615));
        Assert.Equal(other, Db.Scalar("SELECT CODCAVALETE FROM ZLOTEPRDCOMPL WHERE IDLOTE=1615"));
        Assert.Equal(1, Int("SELECT COUNT(*) FROM ZLOGLOTEPRD WHERE IDLOTE=1615 AND VALORANTERIOR=@a AND VALORATUAL=@b", ("@a", a), ("@b", other)));
        Assert.Equal("1;4.9000", Totals(other));
        // The bundle that lost the slab keeps its old totals: 9.7720 is 1614's 4.8720 plus 1615's
        // 4.9000, with the count still 2.
        Assert.Equal("2;9.7720", Totals(a));

        Assert.Contains("UpdateBundlesProcess", await b.Get("upbundles.aspx"));
        Assert.Equal("Sucesso", await b.Http.GetStringAsync("singledit.aspx?get=UpdateBundlesProcess"));
        // After UpdateBundlesProcess runs, the first bundle is recomputed from its one remaining
        // slab: 1 and 4.8720.
        Assert.Equal("1;4.8720", Totals(a));
    }

    [Fact]
    public async Task A_defect_is_recorded_on_a_slab_of_a_bundle_and_its_slabs_change_quality_at_once()
    {
        var b = await Mestre();
        string bundle = Code("D");
        // Zero weights are accepted, since gross is not below net.
        Assert.Equal("true", await Save(b, bundle, true, "0", "0", 1616));
        string url = $"bundledef.aspx?slab=1601.06&idlote=1616&bundle={bundle}";
        Assert.Contains("RDC", await b.Get("bundledet.aspx?bundle=" + bundle));
        Assert.Contains(bundle, await b.Get(url));
        // The defect row goes into ZSDDEFCHAPA through the generic postform insert, with code TR
        // on slab 1616.
        Assert.Equal("true", await b.Service("postform", new()
        {
            ["fields"] = "{\"IDLOTE\":1616,\"CODDEFEITO\":\"TR\",\"OBSERVACAO\":\"canto quebrado d'um lado\"}", ["values"] = "", ["key"] = "{\"IDLOTE\":1616,\"CODDEFEITO\":\"TR\",\"RECCREATEDON\":null}",
            ["table"] = "ZSDDEFCHAPA", ["type"] = "insert", ["codcoligada"] = ""
        }));
        // Code TR is shown by its description. The apostrophe in the remark comes back
        // HTML-encoded as &#39;, and the creating user is shown.
        Assert.Contains("<td>TRINCA</td><td>canto quebrado d&#39;um lado</td><td>mestre</td>", await b.Get(url));

        // Builds a ChangeSlabsProcess payload for slab 1616 that sets only the classification and
        // leaves every other characteristic empty.
        string caracteristicas(string q) => $"<NewDataSet><CARACTERISTICAS><codclassificacao>{q}</codclassificacao><codlocalizacao></codlocalizacao><codfrente></codfrente><comprimento></comprimento>"
            + "<altura></altura><padrao1></padrao1><padrao2></padrao2><padrao3></padrao3><tratmat></tratmat><ocorreaprov></ocorreaprov></CARACTERISTICAS><CHAPAS><IDLOTE>1616</IDLOTE></CHAPAS></NewDataSet>";
        var args = new Dictionary<string, string> { ["dataserver"] = "ChangeSlabsProcess", ["xmldata"] = caracteristicas(""), ["context"] = "MESTRE;NEW=false" };
        // With every field empty there is nothing to change, so the service answers with an error
        // instead of true.
        Assert.Equal("Erro: Nenhum dado para ser alterado", await b.Service("SaveRecord", args));
        args["xmldata"] = caracteristicas("B");
        Assert.Equal("true", await b.Service("SaveRecord", args));
        // Classification B is written straight to the slab's ZLOTEPRDCOMPL row.
        Assert.Equal("B", Db.Scalar("SELECT CODCLASSIFICACAO FROM ZLOTEPRDCOMPL WHERE IDLOTE=1616"));
    }

    [Fact]
    public async Task Eletrobundle_groups_the_slabs_of_a_block_and_the_bundle_locations_are_listed()
    {
        var b = await Mestre();
        await b.Get("eletrobundle.aspx");
        var page = await b.PostBack("eletrobundle.aspx", new() { ["numerobloco"] = "1601", ["btndf"] = "Gerar" });
        // The generated row for block 1601 must match column by column: product description, the
        // counts 6 and the areas shown.
        Assert.Contains("<td>1601</td><td>CHAPA POLIDA GRANITO VERDE UBATUBA 2CM</td><td>6</td><td>29.1480</td><td>6</td><td>0</td><td>95.5000</td>", page);
        Assert.Contains("<td>ESTOQUE DE CHAPAS POLIDAS</td>", await b.Get("listaloccavaletes.aspx"));
    }
}
