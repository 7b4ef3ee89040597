/*
 * Runs synthetic-slab orders through creation, slab lines, consumption, labour and stop recording,
 * conclusion, slab generation, stock entry, NFT and deletion. Orders are saved by a postback on
 * the blank opslabs2edit page. Each order gets one lot named "S" plus six characters of its
 * number, holding three slabs. Measures and quantities are typed with a decimal comma. The company
 * test moves the session to company 2 and sets the user's last company back to 1 in finally.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Zaltator.Tests;

/// <summary>Synthetic-slab production orders: opslabs2edit, opslab2, cbsinteticslabs, slabs2 and movestoque, on the
/// seed's synthetic slab 9731 and its sheet SIN-001 (resin 9732, ground quartz 9733).</summary>
public class SyntheticTests
{
    /// <summary>
    /// Takes the number from the novaordem script variable and saves the order with btnSave on the
    /// blank page, which stores it under the session's company.
    /// </summary>
    static async Task<string> NewOrder(Browser b)
    {
        string order = Regex.Match(await b.Get("opslabs2edit.aspx?order=-1"), "var novaordem='([^']+)'").Groups[1].Value;
        await b.PostBack("opslabs2edit.aspx?order=-1", new()
        {
            ["codordem"] = order, ["tipo"] = "insert", ["dthrfinaloriginal"] = "2026-12-20", ["dthrinicialefet"] = "2026-12-13T08:00", ["dthrfinalefet"] = "",
            ["dscordem"] = "Sintetico", ["terceirizado"] = "N", ["btnSave"] = "Salvar"
        });
        return order;
    }

    /// <summary>
    /// Builds the postback that adds a line of product 9731 to lot fio with the given slab count;
    /// 3,2 and 1,6 use a decimal comma.
    /// </summary>
    static Dictionary<string, string> Line(string fio, string slabs) => new()
    {
        ["DropDownList4"] = "9731", ["lotepa"] = fio, ["qtdund"] = slabs, ["comprimento"] = "3,2", ["altura"] = "1,6", ["Button1"] = "Adicionar"
    };

    /// <summary>A new order of company 1 with one lot ("fio") of three slabs of 3.2 x 1.6 m.</summary>
    static async Task<(Browser b, string order, string url, string fio)> OrderWithSlabs()
    {
        var b = new Browser();
        await b.Login();
        string order = await NewOrder(b), url = "opslabs2edit.aspx?order=" + Uri.EscapeDataString(order), fio = "S" + order[..6];
        // The Produtos button is posted before the first slab line.
        await b.PostBack(url, new() { ["btndfd"] = "Produtos" });
        await b.PostBack(url, Line(fio, "3"));
        return (b, order, url, fio);
    }

    static object Value(string sql, string order) => Db.Scalar(sql, ("@o", order));

    [Fact]
    public async Task An_order_is_created_for_the_sessions_company_and_listed_there()
    {
        var b = new Browser();
        await b.Login();
        try
        {
            // Default.aspx with colig=2 moves the session to company 2, so the order gets
            // CODCOLIGADA 2, purpose SINTETICO and status 0.
            await b.Get("Default.aspx?colig=2&codfilial=1");
            string order = await NewOrder(b);
            Assert.Equal("2;SINTETICO;0", Value("SELECT CAST(CODCOLIGADA AS VARCHAR)+';'+FINALIDADE+';'+CAST(STATUS AS VARCHAR) FROM KORDEM WHERE CODORDEM=@o", order));
            await b.Get("opslab2.aspx");
            // The month button of opslab2 lists the order for the session's company.
            Assert.Contains(">" + order + "</a>", await b.PostBack("opslab2.aspx", new() { ["input_serrada"] = "", ["Button3"] = "Mês" }));
        }
        finally
        {
            Db.Exec("UPDATE GUSUARIO SET ULTIMACOLIGADA=1 WHERE CODUSUARIO=@u", ("@u", "mestre"));
        }
    }

    [Fact]
    public async Task An_order_records_its_product_consumption_labour_and_a_stop_and_is_concluded_and_slabs_need_a_quantity()
    {
        var (b, order, url, fio) = await OrderWithSlabs();
        // A second lot with an empty slab count is refused with a warning.
        var page = await b.PostBack(url, Line(fio + "X", ""));
        Assert.Contains("toastr.warning('Informe a Quantidade de Chapas !')", page);
        // Only the first line was saved: three slabs, QTDE 5.12 (3.2 x 1.6, one slab's area) and
        // structure SIN-001.
        Assert.Equal("3;5.12;SIN-001", Value("SELECT CAST(QTDUND AS VARCHAR)+';'+CAST(CAST(QTDE AS DECIMAL(15,2)) AS VARCHAR)+';'+CODESTRUTURA FROM ZKITEMMP WHERE CODORDEM=@o", order));

        await b.PostBack(url, new() { ["DropDownList1"] = "9732", ["qtdconsumo"] = "12,5", ["btnconfmodalconsumo"] = "Apontar" });
        await b.PostBack(url, new() { ["DropDownList2"] = "MO01", ["modaldthrinicio"] = "2026-12-13T08:00", ["modaldthrfinal"] = "2026-12-13T12:00", ["Button3"] = "Apontar" });
        page = await b.PostBack(url, new()
        {
            ["DropDownList3"] = "02", ["dthrparadainicio"] = "2026-12-13T09:00", ["dthrparadafim"] = "2026-12-13T10:00", ["observacaoparada"] = "queda", ["Button4"] = "Apontar"
        });
        Assert.Contains("FALTA DE ENERGIA", page);
        // The typed 12,5 is stored as 12.5 under activity 1.
        Assert.Equal(12.5m, Value("SELECT QUANTIDADE FROM KATVORDEMMP WHERE CODORDEM=@o AND IDPRODUTO=9732 AND IDATIVIDADE=1", order));
        Assert.Equal(2, Convert.ToInt32(Value("SELECT (SELECT COUNT(*) FROM KMAOOBRAALOC WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM KPARADAATV WHERE CODORDEM=@o)", order)));
        // Recording alone has already moved the order to status 3, with no Iniciar step.
        Assert.Equal(3, Convert.ToInt32(Value("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", order)));

        await b.PostBack(url, new() { ["status"] = "3", ["btnconcluir"] = "Concluir" });
        // Concluding sets status 5 and fills the effective end date.
        Assert.Equal(5, Convert.ToInt32(Value("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o AND DTHRFINALEFET IS NOT NULL", order)));
    }

    [Fact]
    public async Task An_order_whose_items_cannot_be_inserted_is_not_concluded()
    {
        var (b, order, url, _) = await OrderWithSlabs();
        Db.Exec("INSERT INTO KITEMORDEM (CODCOLIGADA, CODORDEM, IDITEMORDEM) VALUES (1, @o, 1)", ("@o", order));
        // With the planted KITEMORDEM row, Concluir fails on a duplicate key and the order stays
        // at status 0.
        Assert.Contains("toastr.warning('duplicate key", await b.PostBack(url, new() { ["status"] = "0", ["btnconcluir"] = "Concluir" }));
        Assert.Equal(0, Convert.ToInt32(Value("SELECT STATUS FROM KORDEM WHERE CODORDEM=@o", order)));
    }

    [Fact]
    public async Task The_order_page_of_a_session_without_a_company_closes_the_window() =>
        Assert.Contains("window.close();", await (await StripTests.LoginWithoutCompany()).GetStringAsync("opslabs2edit.aspx?order=-1"));

    [Fact]
    public async Task The_slabs_of_a_fio_go_into_stock_are_posted_to_the_ERP_and_transferred_by_the_NFT()
    {
        var (b, order, url, fio) = await OrderWithSlabs();
        string gen = "cbsinteticslabs.aspx?order=" + Uri.EscapeDataString(order);
        await b.Get(gen);
        await b.PostBack(gen, new() { ["DropDownList1"] = fio, ["dataentrada"] = "2026-12-13", ["btngera"] = "Gerar chapas" });
        var page = await b.PostBack(gen, new() { ["DropDownList1"] = fio }, "DropDownList1");
        // Three slabs .01 to .03 are generated in lot fio.
        Assert.Equal(3, Regex.Matches(page, "<td>" + fio + "\\.0\\d</td>").Count);
        // a date typed day first stops a second generation, and the slabs generated first stay
        await b.PostBack(gen, new() { ["DropDownList1"] = fio, ["dataentrada"] = "13/12/2026", ["btngera"] = "Gerar chapas" });
        // The day-first date adds no slabs; the three lots stay in both ZLOTEPRDCOMPL and
        // TLOTEPRD.
        Assert.Equal(3, Convert.ToInt32(Value("SELECT COUNT(*) FROM ZLOTEPRDCOMPL Z JOIN TLOTEPRD T ON T.IDLOTE=Z.IDLOTE WHERE Z.CODORDEM=@o", order)));
        string idlote = Value("SELECT CAST(IDLOTE AS VARCHAR) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o AND RGLOTE='" + fio + ".01'", order).ToString();
        // Trims the first slab to a net 3.1 x 1.5 = 4.65 m², with its gross left at 5.12 m².
        Assert.Equal("true", await b.Service("updatecb", new()
        {
            ["idlote"] = idlote, ["rglote"] = fio + ".01", ["sequencial"] = "1", ["compb"] = "3.2", ["altb"] = "1.6", ["m2b"] = "5.12", ["compl"] = "3.1", ["altl"] = "1.5", ["m2l"] = "4.65"
        }));

        string mov = "movestoque.aspx?service=in&source=Sinteticos&order=" + Uri.EscapeDataString(order);
        Assert.Contains(fio + ".03 - CHAPA SINTETICA QUARTZO BRANCO 2CM", await b.Get(mov));
        await b.PostBack(mov, new() { ["dataentrada"] = "2026-12-13", ["btnentraestoque"] = "Efetivar Entrada" });
        var idmov = Convert.ToInt32(Value("SELECT MAX(IDMOV) FROM ZLOTEPRDCOMPL WHERE CODORDEM=@o", order));
        Assert.Equal("1.1.01", Value("SELECT CODTMV FROM TMOV WHERE IDMOV=" + idmov + " AND CAMPOLIVRE1=@o", order));
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TITMLOTEPRD WHERE IDMOV=" + idmov)));
        // The entry totals 4.65 + 5.12 + 5.12 = 14.89 m², recorded as -14.89.
        Assert.Equal(-14.89m, Value("SELECT SUM(QTDE) FROM KMOVESTOQUE WHERE CODORDEM=@o AND TIPOMOV='E' AND IDMOV=" + idmov, order));
        // The first slab's balance is its net area, 4.65.
        Assert.Equal(4.65m, Db.Scalar("SELECT SALDOFISICO2 FROM TLOTEPRDLOC WHERE IDLOTE=" + idlote));

        await b.Get(url);
        // Gerar NFT creates a second ERP movement, of type 1.1.02, with the same three lots, and
        // stores its id in IDMOVNFT.
        await b.PostBack(url, new() { ["btngeranft"] = "Gerar NFT" });
        var nft = Value("SELECT IDMOVNFT FROM KORDEM WHERE CODORDEM=@o", order);
        Assert.Equal("1.1.02", Db.Scalar("SELECT CODTMV FROM TMOV WHERE IDMOV=" + nft));
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TITMLOTEPRD WHERE IDMOV=" + nft)));
        // Both movement ids are listed on the order page.
        page = await b.PostBack(url, new() { ["btrefreshmov"] = "Movimentos do ERP" });
        Assert.Contains("<td>" + idmov + "</td>", page);
        Assert.Contains("<td>" + nft + "</td>", page);
    }

    [Fact]
    public async Task Synthetic_orders_are_found_by_number_and_by_date_and_one_is_deleted_with_its_rows()
    {
        var (b, order, _, _) = await OrderWithSlabs();
        await b.Get("opslab2.aspx");
        // Searching by today's date alone lists the order; searching by number gives exactly one
        // delete button.
        Assert.Contains(">" + order + "</a>", await b.PostBack("opslab2.aspx", new() { ["input_serrada"] = "", ["input_data"] = DateTime.Today.ToString("yyyy-MM-dd"), ["btnbuscacustomer"] = "Buscar" }));
        var page = await b.PostBack("opslab2.aspx", new() { ["input_serrada"] = order, ["input_data"] = "", ["btnbuscacustomer"] = "Buscar" });
        var delete = Regex.Matches(page, "name=\"([^\"]*btnexclui)\"");
        Assert.Single(delete);
        await b.PostBack("opslab2.aspx", new() { [delete[0].Groups[1].Value] = "Excluir" });
        // Deletion removes the order and its slab lines.
        Assert.Equal(0, Convert.ToInt32(Value("SELECT (SELECT COUNT(*) FROM KORDEM WHERE CODORDEM=@o) + (SELECT COUNT(*) FROM ZKITEMMP WHERE CODORDEM=@o)", order)));
    }
}
