/*
 * Runs the slab-finishing pages and web services of a logged-in browser against the seeded
 * database, then checks the rows they leave with Db.Scalar. Polish is the shared setup for most
 * tests. It first resets the raw slabs' stock. It then searches benef.aspx for block 1501 and
 * reads lot and product ids from the first three rows. From these it builds the item and measure
 * XML that geramovporlote expects, and it returns the new run's id, which the tests use as @id.
 * Nothing is rolled back between tests, so any test that needs stock or a run calls
 * RawSlabsInStock or Polish first.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Slab finishing, on the seed's raw slabs 1511-1518 of block 1501 (1501.01-1501.08).</summary>
public class BenefTests
{
    /// <summary>
    /// Edit page of order 1501 for block 1501; tests GET it before posting back to it, and several
    /// asserts read the run, rework and movement rows it renders.
    /// </summary>
    const string Edit = "benefopedit.aspx?order=1501&bloco=1501";

    /// <summary>
    /// Logs in with Login's defaults; rows the tests later check for 'mestre' (RECCREATEDBY,
    /// ULTIMOUSUARIO, USUARIO) come from this session.
    /// </summary>
    static async Task<Browser> Mestre()
    {
        var b = new Browser();
        await b.Login();
        return b;
    }

    /// <summary>
    /// Runs a scalar query with (name, value) parameter pairs and converts the single result to
    /// int, so COUNT, MIN, MAX and STATUS queries can be compared directly.
    /// </summary>
    static int Int(string sql, params (string, object)[] args) => Convert.ToInt32(Db.Scalar(sql, args));

    /// <summary>Each test starts from the seed's raw slabs of block 1501 in stock, whatever the tests before it polished.</summary>
    static void RawSlabsInStock() => Db.Scalar("UPDATE TLOTEPRDLOC SET SALDOFISICO2=5.22 WHERE IDLOTE BETWEEN 1511 AND 1518");

    /// <summary>Polishes the first three slabs benef.aspx lists for block 1501 at stage BRUTA, as its script does; gives the run's id.</summary>
    static async Task<int> Polish(Browser b)
    {
        // Restores each raw slab's balance to 5.22 so the search below lists them with stock even
        // after earlier tests consumed or wrote them off.
        RawSlabsInStock();
        await b.Get("benef.aspx");
        // Searches block 1501 from source stage 1; the destination stage 2 sent to geramovporlote
        // later is what ZZALTATOR404 stores.
        var page = await b.PostBack("benef.aspx", new() { ["tbBloco"] = "1501", ["estagioorigem"] = "1", ["btnbusca"] = "Buscar" });
        // Group 1 is the lot id and group 2 the product id of each listed slab's hidden inputs;
        // only the first three rows in page order are polished, and the assert fails fast if fewer
        // are listed.
        var rows = Regex.Matches(page, "class=\"idlote\" value='(\\d+)' /><input type=\"hidden\" class=\"idprd\" value='(\\d+)'").Take(3).ToList();
        Assert.Equal(3, rows.Count);
        // itens holds one TITMMOV/TITMLOTEPRD pair per slab, linked by IDMOV -1 and NSEQITMMOV 1
        // to 3; medidas is a NewDataSet of one Table per old lot.
        string itens = "", medidas = "<NewDataSet>";
        for (int i = 0; i < 3; i++)
        {
            itens += $"<TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><CODFILIAL>@CODFILIAL</CODFILIAL><IDMOV>-1</IDMOV><NSEQITMMOV>{i + 1}</NSEQITMMOV><IDPRD>{rows[i].Groups[2].Value}</IDPRD>"
                + $"<QUANTIDADE>5.22</QUANTIDADE></TITMMOV><TITMLOTEPRD><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>{i + 1}</NSEQITMMOV><IDLOTE>{rows[i].Groups[1].Value}</IDLOTE><QUANTIDADE2>5.22</QUANTIDADE2></TITMLOTEPRD>";
            // Gross size 3 x 1.9 gives m2b 5.7 and net size 2.8 x 1.8 gives m2l 5.04; that 5.04 is
            // the QUANTIDADELIQUIDA the first test expects on each new lot.
            medidas += $"<Table><idloteantigo>{rows[i].Groups[1].Value}</idloteantigo><compb>3</compb><altb>1.9</altb><m2b>5.7</m2b><compl>2.8</compl><altl>1.8</altl><m2l>5.04</m2l></Table>";
        }
        // The service answers the string "true" on success; lotes is the comma list of the three
        // old lot ids, and insumos, usuario and the hours are sent empty.
        Assert.Equal("true", await b.Service("geramovporlote", new()
        {
            ["bloco"] = "1501", ["datamov"] = "2026-12-13", ["estagio"] = "2", ["politriz"] = "POL01", ["local"] = "CP01", ["itens"] = itens,
            ["lotes"] = string.Join(",", rows.Select(r => r.Groups[1].Value)), ["medidas"] = medidas + "</NewDataSet>", ["insumos"] = "", ["usuario"] = "", ["horaini"] = "", ["horafim"] = ""
        }));
        // The run id is the highest ZZALTATOR404 id for block 1501, which holds because the tests
        // run a single run at a time on this block.
        return Int("SELECT MAX(ID) FROM ZZALTATOR404 WHERE BLOCO='1501'");
    }

    const string NewLots = "SELECT IDLOTE FROM TITMLOTEPRD WHERE IDMOV=(SELECT IDMOV FROM ZPRODMOV WHERE IDBENEF=@id AND TIPO='E')";

    [Fact]
    public async Task Three_slabs_are_polished_in_one_run_into_new_lots_with_their_movements_and_supplies()
    {
        var b = await Mestre();
        int run = await Polish(b);
        // CHAPAS keeps the polished slabs' sequence numbers as a comma-led list, joined here with
        // the equipment and the destination stage.
        Assert.Equal(",1,2,3;POL01;2", Db.Scalar("SELECT CHAPAS+';'+CODEQUIPAMENTO+';'+ESTAGIODESTINO FROM ZZALTATOR404 WHERE ID=@id", ("@id", run)));
        // Each of the three new lots is for product 1503, at location CP01, with the net area 5.04
        // from medidas.
        Assert.Equal(3, Int("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE IDPRD=1503 AND CODLOCALIZACAO='CP01' AND QUANTIDADELIQUIDA=5.04 AND IDLOTE IN (" + NewLots + ")", ("@id", run)));
        // New lots keep the numbers of the first three raw slabs of the block, 1501.01 to 1501.03.
        Assert.Equal(3, Int("SELECT COUNT(*) FROM TLOTEPRD WHERE NUMLOTE IN ('1501.01','1501.02','1501.03') AND IDLOTE IN (" + NewLots + ")", ("@id", run)));
        // Supply consumption row recorded for the run for product 1504; the run also marks order
        // 1501 with purpose BENEFICIAMENTO.
        Assert.Equal(0.756m, Db.Scalar("SELECT QUANTIDADE FROM KATVORDEMMP WHERE IDATVMPRELAC=@id AND IDPRODUTO=1504", ("@id", run)));
        Assert.Equal("BENEFICIAMENTO", Db.Scalar("SELECT FINALIDADE FROM KORDEM WHERE CODORDEM='1501'"));

        // The edit page lists the run's exit and entry movements and a row with its id, equipment
        // and slab list.
        var page = await b.Get(Edit);
        Assert.Contains("SAIDA PARA PRODUCAO", page);
        Assert.Contains("ENTRADA DE PRODUCAO", page);
        Assert.Contains($"<td>{run}</td><td>POL01</td><td>,1,2,3</td>", page);
    }

    [Fact]
    public async Task The_supplies_of_block_1501s_finishing_sheet_are_listed_for_the_polished_stage()
    {
        var b = await Mestre();
        // Plain GET of the singledit data endpoint, without form state; it answers with the
        // supplies for stage 2 of block 1501's sheet.
        var r = await b.Http.GetStringAsync("singledit.aspx?get=dt_benef_comp_&estagio=2&bloco=1501");
        Assert.Contains("ABRASIVO DE POLIMENTO", r);
        Assert.Contains("RESINA", r);
    }

    [Fact]
    public async Task The_times_of_a_run_are_changed_and_an_empty_list_is_answered_with_the_codes_message()
    {
        var b = await Mestre();
        int run = await Polish(b);
        // PostHorariosOP takes one Table per run with its start in HORARIO1 and end in HORARIO2;
        // the end becomes DTHRFIM.
        Assert.Equal("true", await b.Service("PostHorariosOP", new() { ["xml"] = $"<NewDataSet><Table><ID>{run}</ID><HORARIO1>2026-12-13T08:00</HORARIO1><HORARIO2>2026-12-13T11:30</HORARIO2></Table></NewDataSet>" }));
        Assert.Equal(new DateTime(2026, 12, 13, 11, 30, 0), Db.Scalar("SELECT DTHRFIM FROM ZZALTATOR404 WHERE ID=@id", ("@id", run)));
        // An empty NewDataSet is not an error; the service answers with this message instead of
        // "true".
        Assert.Equal("Nenhum item para alterar !", await b.Service("PostHorariosOP", new() { ["xml"] = "<NewDataSet></NewDataSet>" }));
    }

    [Fact]
    public async Task A_run_is_removed_with_its_new_lots_movements_and_supplies()
    {
        var b = await Mestre();
        int run = await Polish(b);
        // Lot ids are read before removal, since the removal deletes the movement rows that
        // NewLots goes through; the test takes the three new lots to have consecutive ids.
        int first = Int("SELECT MIN(IDLOTE) FROM (" + NewLots + ") X", ("@id", run));
        string lots = $"{first},{first + 1},{first + 2}";
        Assert.Equal("true", await b.Service("RemoveBeneficiamento", new() { ["id"] = run.ToString(), ["codusuario"] = "mestre" }));
        // Both the lot rows and their complement rows must be gone.
        Assert.Equal(0, Int("SELECT COUNT(*) FROM TLOTEPRD WHERE IDLOTE IN (" + lots + ")") + Int("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE IDLOTE IN (" + lots + ")"));
        Assert.Equal(0, Int("SELECT COUNT(*) FROM TMOV WHERE IDMOV IN (SELECT IDMOV FROM ZPRODMOV WHERE IDBENEF=@id)", ("@id", run)));
        Assert.Equal(0, Int("SELECT COUNT(*) FROM ZZALTATOR404 WHERE ID=@id", ("@id", run)) + Int("SELECT COUNT(*) FROM KATVORDEMMP WHERE IDATVMPRELAC=@id", ("@id", run)));
        // The run's two ZPRODMOV links (exit and entry) stay, marked DELETADO, while their TMOV
        // rows are deleted.
        Assert.Equal(2, Int("SELECT COUNT(*) FROM ZPRODMOV WHERE IDBENEF=@id AND STATUS='DELETADO'", ("@id", run)));
    }

    [Fact]
    public async Task The_order_of_a_run_gets_supplies_machine_time_and_a_stop_is_concluded_and_gets_its_transfer_movement()
    {
        var b = await Mestre();
        int run = await Polish(b);
        // Sets the run's end time, which the labour allocation posted below takes as its
        // DTHRFINAL.
        Assert.Equal("true", await b.Service("PostHorariosOP", new() { ["xml"] = $"<NewDataSet><Table><ID>{run}</ID><HORARIO1>2026-12-13T08:00</HORARIO1><HORARIO2>2026-12-13T10:00</HORARIO2></Table></NewDataSet>" }));
        await b.Get(Edit);
        // Supply quantity is typed with a decimal comma, "1,5", and stored as 1.5.
        await b.PostBack(Edit, new() { ["dpBeneficiamento"] = run.ToString(), ["DropDownList1"] = "1505", ["qtdconsumo"] = "1,5", ["btnconfmodalconsumo"] = "Apontar" });
        await b.PostBack(Edit, new() { ["DropDownList4"] = run.ToString(), ["DropDownList2"] = "MO02", ["Button3"] = "Apontar" });
        // Stop of reason 02 inside the run's hours; KPARADAATV keeps the run id as text in
        // CODAGENTE, hence the string parameter below.
        await b.PostBack(Edit, new() { ["DropDownList5"] = run.ToString(), ["DropDownList3"] = "02", ["dthrparadainicio"] = "2026-12-13T09:00", ["dthrparadafim"] = "2026-12-13T09:15", ["observacaoparada"] = "queda", ["Button4"] = "Apontar" });
        Assert.Equal(1.5m, Db.Scalar("SELECT QUANTIDADE FROM KATVORDEMMP WHERE IDATVMPRELAC=@id AND RECCREATEDBY='mestre' AND QUANTIDADE=1.5", ("@id", run)));
        // The labour allocation for MO02 is filed under structure BNF-151 and indexed by the run
        // id.
        Assert.Equal("BNF-151", Db.Scalar("SELECT CODESTRUTURA FROM KMAOOBRAALOC WHERE INDICEPROCESSO=@id AND CODMO='MO02'", ("@id", run)));
        Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0), Db.Scalar("SELECT DTHRFINAL FROM KMAOOBRAALOC WHERE INDICEPROCESSO=@id", ("@id", run)));
        Assert.Equal(1, Int("SELECT COUNT(*) FROM KPARADAATV WHERE CODAGENTE=@id AND CODRAZAO='02'", ("@id", run.ToString())));

        // A ZKITEMMP row for order 1501 makes concluding at status 2 create the matching
        // KITEMORDEM item.
        Db.Exec("INSERT INTO ZKITEMMP (CODCOLIGADA, CODORDEM, CODESTRUTURA) VALUES (1, '1501', 'BNF-151')");
        // Posted status 2 moves the order to status 3, status 3 then moves it to 5, and a later
        // status 2 leaves it at 5.
        await b.PostBack(Edit, new() { ["status"] = "2", ["btnconcluir"] = "Concluir" });
        Assert.Equal(3, Int("SELECT STATUS FROM KORDEM WHERE CODORDEM='1501'"));
        Assert.Equal(1, Int("SELECT COUNT(*) FROM KITEMORDEM WHERE CODORDEM='1501' AND CODESTRUTURA='BNF-151'"));
        await b.PostBack(Edit, new() { ["status"] = "3", ["btnconcluir"] = "Concluir" });
        Assert.Equal(5, Int("SELECT STATUS FROM KORDEM WHERE CODORDEM='1501'"));
        await b.PostBack(Edit, new() { ["status"] = "2", ["btnconcluir"] = "Concluir" });
        Assert.Equal(5, Int("SELECT STATUS FROM KORDEM WHERE CODORDEM='1501'"));
        // Removes the items created above before generating the transfer movement.
        Db.Exec("DELETE FROM KITEMORDEM WHERE CODORDEM='1501'");
        Db.Exec("DELETE FROM ZKITEMMP WHERE CODORDEM='1501'");
        await b.PostBack(Edit, new() { ["btngeranft"] = "Gerar NFT" });
        // The order's IDMOVNFT points to the generated transfer movement, whose type is 1.1.02.
        Assert.Equal("1.1.02", Db.Scalar("SELECT CODTMV FROM TMOV WHERE IDMOV=(SELECT IDMOVNFT FROM KORDEM WHERE CODORDEM='1501')"));
    }

    [Fact]
    public async Task Benefop_finds_the_order_of_a_block_and_deletes_it()
    {
        var b = await Mestre();
        // A run leaves order 1501 in KORDEM, as the first test shows, so benefop.aspx has an order
        // to find.
        await Polish(b);
        await b.Get("benefop.aspx");
        var page = await b.PostBack("benefop.aspx", new() { ["input_serrada"] = "1501", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains(">1501</a></td><td>1501</td>", page);
        // The delete button's name is generated inside the result grid, so it is read from the
        // page by its btnexclui suffix.
        string delete = Regex.Match(page, "name=\"([^\"]*btnexclui)\"").Groups[1].Value;
        await b.PostBack("benefop.aspx", new() { [delete] = "Excluir" });
        Assert.Equal(0, Int("SELECT COUNT(*) FROM KORDEM WHERE CODORDEM='1501'"));
    }

    [Fact]
    public async Task Benerep_opens_with_its_empty_list_and_finds_the_raw_slabs_of_a_block()
    {
        var b = await Mestre();
        RawSlabsInStock();
        // The M2 column header is rendered even before any search, when the list is empty.
        Assert.Contains(">M2</th>", await b.Get("benerep.aspx"));
        var page = await b.PostBack("benerep.aspx", new() { ["tbBloco"] = "1501", ["estagioorigem"] = "BRUTA", ["btnbuscacustomer"] = "Buscar" });
        // All eight raw slabs 1511 to 1518 are listed for stage BRUTA, which RawSlabsInStock just
        // refilled.
        Assert.Equal(8, Regex.Matches(page, "class=\"idlote\" value='151\\d'").Count);
    }

    [Fact]
    public async Task A_slab_is_sent_to_rework_and_shows_in_the_rework_lists()
    {
        var b = await Mestre();
        await b.Get("repasseedit.aspx");
        // The rework search lists slab 1514 of block 1501.
        var page = await b.PostBack("repasseedit.aspx", new() { ["tbBloco"] = "1501", ["btnbusca"] = "Buscar" });
        Assert.Contains("class=\"idlote\" value='1514'", page);
        // Reason code LUS is shown as MANCHA NO LUSTRO in the rework list, next to the observation
        // and the date in dd/MM/yyyy.
        Assert.Equal("true", await b.Service("RepasseChapa", new()
        {
            ["codcoligada"] = "1", ["lotes"] = "1514,0", ["observacao"] = "risco na face", ["motivo"] = "LUS", ["codusuario"] = "", ["datarepasse"] = "2026-12-13", ["bloco"] = "1501"
        }));
        Assert.Contains("<td>MANCHA NO LUSTRO</td><td>risco na face</td><td>13/12/2026</td>", await b.Get("oprepasse.aspx"));
        // A run on the same block then shows the rework observation on the order's edit page.
        await Polish(b);
        Assert.Contains("risco na face", await b.Get(Edit));
    }

    [Fact]
    public async Task Two_slabs_are_written_off_in_an_exit_movement_that_takes_them_out_of_stock_until_it_is_deleted_and_a_user_without_the_resource_is_refused()
    {
        var b = await Mestre();
        // One TITMMOV/TITMLOTEPRD pair per slab, product 1502, 5.22 each, numbered 1 and 2 by the
        // Select index.
        string itens = string.Concat(new[] { 1516, 1517 }.Select((l, i) =>
            $"<TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><CODFILIAL>@CODFILIAL</CODFILIAL><IDMOV>-1</IDMOV><NSEQITMMOV>{i + 1}</NSEQITMMOV><IDPRD>1502</IDPRD><QUANTIDADE>5.22</QUANTIDADE></TITMMOV>"
            + $"<TITMLOTEPRD><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>{i + 1}</NSEQITMMOV><IDLOTE>{l}</IDLOTE><QUANTIDADE2>5.22</QUANTIDADE2></TITMLOTEPRD>"));
        var args = new Dictionary<string, string> { ["datamov"] = "2026-12-13", ["itens"] = itens, ["lotes"] = "1516,1517", ["usuario"] = "mestre" };
        // On success the service answers ";" followed by the new movement id; r[1..] strips the
        // semicolon.
        string r = await b.Service("baixachapamov", args);
        Assert.Matches("^;\\d+$", r);
        Assert.Equal("2.2.01", Db.Scalar("SELECT CODTMV FROM TMOV WHERE IDMOV=@m", ("@m", r[1..])));
        Assert.Equal(2, Int("SELECT COUNT(*) FROM TITMLOTEPRD WHERE IDMOV=@m AND IDLOTE IN (1516,1517)", ("@m", r[1..])));
        string saldo = "SELECT SUM(SALDOFISICO2) FROM TLOTEPRDLOC WHERE IDLOTE IN (1516,1517)";
        // Writing off takes both balances to zero; deleting the movement restores them to 2 x 5.22
        // = 10.44.
        Assert.Equal(0m, Convert.ToDecimal(Db.Scalar(saldo)));
        Assert.Contains("excluído com sucesso", await b.Service("DeletaMov", new() { ["user"] = "mestre", ["codcoligada"] = "1", ["idmov"] = r[1..] }));
        Assert.Equal(10.44m, Convert.ToDecimal(Db.Scalar(saldo)));

        // A second session as operador, who lacks the write-off resource, gets the refusal message
        // instead of a movement.
        var o = new Browser();
        await o.Login("operador", "operador");
        args["usuario"] = "operador";
        Assert.Equal("Usuário não tem permissão para usar o recurso de Baixa de Chapas !", await o.Service("baixachapamov", args));
    }

    [Fact]
    public async Task Two_slabs_are_changed_at_once_through_the_web_service_and_through_singledit()
    {
        var b = await Mestre();
        // camposzlote is a JSON object of ZLOTEPRDCOMPL columns applied to every listed lot; each
        // changed field is logged in ZLOGLOTEPRD with its new value.
        Assert.Equal("true", await b.Service("ChangeMultiChapas", new() { ["lotes"] = "1517,1518", ["camposzlote"] = "{\"CODCLASSIFICACAO\":\"B\",\"CODLOCALIZACAO\":\"CP01\"}", ["campostlote"] = "", ["camposcompl"] = "" }));
        Assert.Equal(2, Int("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE IDLOTE IN (1517,1518) AND CODCLASSIFICACAO='B' AND CODLOCALIZACAO='CP01'"));
        Assert.Equal(2, Int("SELECT COUNT(*) FROM ZLOGLOTEPRD WHERE IDLOTE IN (1517,1518) AND CAMPO='CODLOCALIZACAO' AND VALORATUAL='CP01'"));

        // The same change through singledit by GET: the quality A is written to both lots and the
        // session user is stored as ULTIMOUSUARIO.
        var r = await b.Http.GetStringAsync("singledit.aspx?get=multichapas&token=YOUR_ACCESS_TOKEN&vidlote=1517,1518&sql=qualidadechapas&codclassificacao=A");
        Assert.Equal("\"retorno:ok\"", r);
        Assert.Equal(2, Int("SELECT COUNT(*) FROM ZLOTEPRDCOMPL WHERE IDLOTE IN (1517,1518) AND CODCLASSIFICACAO='A' AND ULTIMOUSUARIO='mestre'"));
    }

    [Fact]
    public async Task Slabs_are_found_by_block_and_by_material_and_the_free_slabs_of_a_block_are_listed()
    {
        var b = await Mestre();
        RawSlabsInStock();
        await b.Get("slabs.aspx");
        // Search by block number with an empty material.
        var page = await b.PostBack("slabs.aspx", new() { ["input_num_bloco"] = "1501", ["input_material"] = "", ["Button2"] = "Buscar" });
        Assert.Contains("1501.08</td><td>CHAPA BRUTA GRANITO VERDE UBATUBA 2CM</td><td>1501</td>", page);
        // Search by material alone; the lower-case "ubatuba" still finds the block's slabs.
        page = await b.PostBack("slabs.aspx", new() { ["input_num_bloco"] = "", ["input_material"] = "ubatuba", ["Button2"] = "Buscar" });
        Assert.Contains("1501.08</td>", page);
        await b.Get("listslabs.aspx");
        page = await b.PostBack("listslabs.aspx", new() { ["input_bloco"] = "1501", ["btnbuscacustomer"] = "Buscar" });
        // listslabs.aspx shows all eight raw slabs of block 1501.
        Assert.Equal(8, Regex.Matches(page, "BRUTA GRANITO VERDE UBATUBA 2CM</td>").Count);
    }

    [Fact]
    public async Task A_quality_class_is_created_edited_and_found()
    {
        var b = await Mestre();
        // postform writes a row of the table named in "table": fields holds the column values, key
        // the row's key, and type chooses insert or update.
        var form = new Dictionary<string, string> { ["fields"] = "{\"CODCLASSIFICACAO\":\"Q15\",\"DESCRICAO\":\"TESTE\"}", ["values"] = "", ["key"] = "{\"CODCLASSIFICACAO\":\"Q15\"}", ["table"] = "ZCLASSIFICACAO", ["type"] = "insert", ["codcoligada"] = "" };
        Assert.Equal("true", await b.Service("postform", form));
        // The same form is reused as an update of DESCRICAO only; the apostrophe is stored as
        // typed and the page renders it as &#39;.
        form["fields"] = "{\"DESCRICAO\":\"SEGUNDA D'AGUA\"}"; form["type"] = "update";
        Assert.Equal("true", await b.Service("postform", form));
        await b.Get("classifica.aspx");
        // The search term SEG finds the class by its new description, and its code links to
        // classedit.aspx.
        var page = await b.PostBack("classifica.aspx", new() { ["input_pedido"] = "", ["input_data"] = "SEG", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains(">Q15</a></td><td>SEGUNDA D&#39;AGUA</td>", page);
        Assert.Contains("classedit.aspx?id=Q15", page);
    }
}
