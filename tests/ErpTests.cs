/*
 * Checks two ERP entry points with a logged-in Browser: rep001, which answers a report's rows as a
 * PDF, and the FaturaMov service, which invoices movements. Results are read from the HTTP answer
 * and from the database through Db.Scalar, and the invoicing test removes the movement it makes
 * before it ends.
 */
using Xunit;

namespace Zaltator.Tests;

public class ErpTests
{
    [Fact]
    public async Task Rep001_answers_the_reports_rows_as_a_pdf()
    {
        var b = new Browser();
        await b.Login();
        // param1 filters the report's rows: the row for block 1001 must appear and the row for
        // 2001 must not.
        var answer = await b.Http.GetAsync("rep001.aspx?codcoligada=1&idrel=10000464&param1=DALLAS");
        Assert.Equal("application/pdf", answer.Content.Headers.ContentType.MediaType);
        // The PDF is read as text. The row appears as a PDF string literal followed by the '
        // operator, which moves to the next line and shows that string.
        var pdf = await answer.Content.ReadAsStringAsync();
        Assert.StartsWith("%PDF-1.4", pdf);
        Assert.EndsWith("%%EOF\n", pdf);
        Assert.Contains("(1001 | BLOCO - GRANITO BRANCO DALLAS | 10.0130) '", pdf);
        Assert.DoesNotContain("2001 |", pdf);
    }

    [Fact]
    public async Task FaturaMov_makes_one_movement_of_the_destination_type_and_marks_the_sources_invoiced()
    {
        var b = new Browser();
        await b.Login();
        // The highest IDMOV before the call lets the test find the invoice as the new highest
        // IDMOV after it.
        int antes = Convert.ToInt32(Db.Scalar("SELECT MAX(IDMOV) FROM TMOV WHERE CODCOLIGADA=1"));
        Assert.Equal("true", await b.Service("FaturaMov", new()
        {
            ["user"] = "mestre", ["codcoligada"] = "1", ["idmovlist"] = "901;902",
            ["xml"] = "<MovFaturamentoProcParams><CodColigada>1</CodColigada><CodTmvDestino>2.2.01</CodTmvDestino><IdMov>901</IdMov><IdMov>902</IdMov></MovFaturamentoProcParams>"
        }));
        int novo = Convert.ToInt32(Db.Scalar("SELECT MAX(IDMOV) FROM TMOV WHERE CODCOLIGADA=1"));
        Assert.True(novo > antes);
        Assert.Equal("2.2.01", Db.Scalar("SELECT CODTMV FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV=@i", ("@i", novo)));
        // The new movement carries two lot items, and both sources end up with status F.
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TITMLOTEPRD WHERE CODCOLIGADA=1 AND IDMOV=@i", ("@i", novo))));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM TMOV WHERE CODCOLIGADA=1 AND IDMOV IN (901, 902) AND STATUS='F'")));
        // the invoice goes, giving the seed's blocks back their stock for the other tests
        Assert.Contains("sucesso", await b.Service("DeletaMov", new() { ["user"] = "mestre", ["codcoligada"] = "1", ["idmov"] = novo.ToString() }));
    }
}
