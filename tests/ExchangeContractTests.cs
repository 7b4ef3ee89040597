/*
 * Saves exchange contracts through cntedit's form and checks ZCNTCAMBIO, the FLAN receivable and
 * the list pages cnt and cntvar. NewContract fills every field, with fixed currency, cash and
 * branch, and returns the Browser left on the saved page. Lancamentos counts the FLAN rows whose
 * document number is the contract number, which is how a contract's receivable is found. Every
 * contract number comes from Unique, so no test finds another test's contract by exact number.
 */
using Xunit;

namespace Zaltator.Tests;

/// <summary>Exchange contracts: cnt, cntedit and cntvar; an ACC contract gets its receivable through the ERP's FinLanDataTBC.</summary>
public class ExchangeContractTests
{
    /// <summary>
    /// Appends the tick count modulo 100000000, at most eight digits, to the prefix.
    /// </summary>
    static string Unique(string prefix) => prefix + DateTime.Now.Ticks % 100000000;

    static async Task<Browser> NewContract(string tipo, string numero, string valor, string descricao = "Exportação de blocos")
    {
        var b = new Browser();
        await b.Login();
        await b.Get("cntedit.aspx?id=-1");
        await b.PostBack("cntedit.aspx?id=-1", new()
        {
            ["TIPOCNT"] = tipo, ["numero"] = numero, ["descricao"] = descricao, ["datafechamento"] = "2026-03-02", ["datavencimento"] = "2026-09-02",
            ["valor"] = valor, ["CODMOEDA"] = "US$", ["CODCXA"] = "001", ["CODFILIAL"] = "1", ["btninsert"] = "Gravar"
        });
        return b;
    }

    static int Lancamentos(string numero) => Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM FLAN WHERE CODCOLIGADA=1 AND NUMERODOCUMENTO=@n", ("@n", numero)));

    [Fact]
    public async Task An_acc_contract_is_saved_with_its_receivable_of_the_contracts_value_and_dates()
    {
        string numero = Unique("ACC-");
        // The 250000,50 typed into the form is stored as 250000.50.
        var b = await NewContract("ACC", numero, "250000,50");
        Assert.Equal("ACC;250000.50", Db.Scalar("SELECT TIPOCNT+';'+CAST(VALOR AS VARCHAR) FROM ZCNTCAMBIO WHERE CODCOLIGADA=1 AND NUMERO=@n", ("@n", numero)));
        Assert.Contains("value=\"" + numero + "\"", b.Page);
        // The receivable row holds PAGREC 1, the contract's value, its closing and due dates as
        // yyyymmdd (style 112), the currency, and a history text built from the contract number
        // and description.
        Assert.Equal("1;250000.5000;20260302;20260902;US$;Lcto Receber Ref Contrato Nº " + numero + " Exportação de blocos", Db.Scalar(
            "SELECT CAST(PAGREC AS VARCHAR)+';'+CAST(VALORORIGINAL AS VARCHAR)+';'+CONVERT(VARCHAR(8),DATAEMISSAO,112)+';'+CONVERT(VARCHAR(8),DATAVENCIMENTO,112)+';'+CODMOEVALORORIGINAL+';'+HISTORICO FROM FLAN WHERE CODCOLIGADA=1 AND NUMERODOCUMENTO=@n", ("@n", numero)));

        // cents of a six-digit value and an ampersand in the description reach the receivable as typed
        numero = Unique("ACC-");
        await NewContract("ACC", numero, "123456,78", "Blocos & chapas");
        Assert.Equal("123456.7800;Lcto Receber Ref Contrato Nº " + numero + " Blocos & chapas", Db.Scalar(
            "SELECT CAST(VALORORIGINAL AS VARCHAR)+';'+HISTORICO FROM FLAN WHERE CODCOLIGADA=1 AND NUMERODOCUMENTO=@n", ("@n", numero)));
    }

    [Fact]
    public async Task Another_kind_of_contract_is_saved_without_a_receivable()
    {
        string numero = Unique("PR-");
        // A PRONTO contract is stored with its type but gets no FLAN row under its number.
        await NewContract("PRONTO", numero, "80000,00");
        Assert.Equal("PRONTO", Db.Scalar("SELECT TIPOCNT FROM ZCNTCAMBIO WHERE CODCOLIGADA=1 AND NUMERO=@n", ("@n", numero)));
        Assert.Equal(0, Lancamentos(numero));
    }

    [Fact]
    public async Task The_lists_find_the_contracts_by_number_and_by_type()
    {
        // The two numbers are made back to back and may share digits, but their prefixes keep them
        // apart.
        string acc = Unique("ACC-"), pronto = Unique("PR-");
        await NewContract("ACC", acc, "1000,00");
        var b = await NewContract("PRONTO", pronto, "2000,00");
        var page = await b.Get("cnt.aspx");
        Assert.Contains(">" + acc + "</a>", page);
        Assert.Contains(">" + pronto + "</a>", page);
        // Filtering by number alone shows the PRONTO contract's full row and leaves out the ACC
        // contract. The row has the description HTML-encoded, dates as day/month/year and the
        // value as 2.000,00.
        page = await b.PostBack("cnt.aspx", new() { ["input_pedido"] = pronto, ["tipocontrato"] = "", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains(">" + pronto + "</a></td><td>PRONTO</td><td>Exporta&#231;&#227;o de blocos</td><td>02/03/2026</td><td>02/09/2026</td><td>US$</td><td>2.000,00</td>", page);
        Assert.DoesNotContain(">" + acc + "</a>", page);
        // The script hiding .modal2 is sent after every search, whether or not it finds anything,
        // as the search for an unused number shows.
        Assert.Contains("$('.modal2').hide();", page);
        Assert.Contains("$('.modal2').hide();", await b.PostBack("cnt.aspx", new() { ["input_pedido"] = Unique("NADA-"), ["tipocontrato"] = "", ["btnbuscacustomer"] = "Buscar" }));
        // Filtering by type ACC alone leaves no PRONTO row on the page.
        page = await b.PostBack("cnt.aspx", new() { ["input_pedido"] = "", ["tipocontrato"] = "ACC", ["btnbuscacustomer"] = "Buscar" });
        Assert.Contains(">" + acc + "</a>", page);
        Assert.DoesNotContain("<td>PRONTO</td>", page);
        page = await b.Get("cntvar.aspx");
        Assert.Contains(">" + acc + "</a>", page);
        Assert.Contains(">" + pronto + "</a>", page);
    }

    [Fact]
    public async Task The_contract_pages_refuse_a_user_without_them_and_a_visitor_without_a_login()
    {
        var operador = new Browser();
        await operador.Login("operador", "operador");
        // A logged-in user without rights to the contract pages and a visitor with no login both
        // get only the permission message as the whole answer.
        Assert.Equal("Usuário sem permissão para acessar este recurso !", await operador.Get("cntvar.aspx"));
        Assert.Equal("Usuário sem permissão para acessar este recurso !", await new Browser().Get("cntedit.aspx?id=-1"));
    }

    [Fact]
    public async Task A_contract_with_its_fields_empty_is_refused_with_the_codes_message()
    {
        var b = new Browser();
        await b.Login();
        await b.Get("cntedit.aspx?id=-1");
        // Every field is left empty except the type.
        var page = await b.PostBack("cntedit.aspx?id=-1", new()
        {
            ["TIPOCNT"] = "ACC", ["numero"] = "", ["descricao"] = "", ["datafechamento"] = "", ["datavencimento"] = "", ["valor"] = "", ["CODMOEDA"] = "", ["btninsert"] = "Gravar"
        });
        Assert.Contains("toastr.warning('Preencha os campos do contrato !');", page);
        // The form is shown again (btninsert is still there), and no contract with an empty or
        // null number has been stored.
        Assert.Contains("id=\"btninsert\"", page);
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM ZCNTCAMBIO WHERE NUMERO='' OR NUMERO IS NULL")));
    }
}
