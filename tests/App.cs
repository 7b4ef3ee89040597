using System.Data.SqlClient;
using System.Net;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Zaltator.Tests;

/// <summary>A browser on the running app (./run.sh start): cookies, pages, post-backs, web service calls.</summary>
public class Browser
{
    public const string Url = "http://127.0.0.1:8080/";
    public readonly HttpClient Http = new(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
    public string Page = "";

    public async Task<string> Get(string url)
    {
        Page = await Http.GetStringAsync(url);
        return Page;
    }

    /// <summary>Posts the current page's form back with its hidden fields, the given fields and, optionally, an __EVENTTARGET.</summary>
    public async Task<string> PostBack(string url, Dictionary<string, string> fields, string eventTarget = null)
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        if (eventTarget != null) form["__EVENTTARGET"] = Name(eventTarget);
        foreach (var f in fields) form[Name(f.Key)] = f.Value;
        var answer = await Http.PostAsync(url, new FormUrlEncodedContent(form));
        Page = await answer.Content.ReadAsStringAsync();
        return Page;
    }

    /// <summary>The posted name of a server control given by its id (content pages prefix it, as ctl00$MainContent$id).</summary>
    public string Name(string id)
    {
        var m = Regex.Match(Page, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
        return m.Success ? m.Groups[1].Value : id;
    }

    /// <summary>Posts the current page's form as multipart/form-data with its hidden fields, the given fields and files (name, content) under one file input.</summary>
    public async Task<string> PostFiles(string url, Dictionary<string, string> fields, string fileInput, params (string name, byte[] content)[] files)
    {
        var form = new MultipartFormDataContent();
        foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            if (!fields.ContainsKey(m.Groups[1].Value)) form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        foreach (var f in fields) form.Add(new StringContent(f.Value), Name(f.Key));
        foreach (var (name, content) in files) form.Add(new ByteArrayContent(content), Name(fileInput), name);
        Page = await (await Http.PostAsync(url, form)).Content.ReadAsStringAsync();
        return Page;
    }

    public async Task<string> Login(string user = "mestre", string password = "zaltator")
    {
        await Get("login.aspx");
        return await PostBack("login.aspx", new() { ["usuario"] = user, ["senha"] = password, ["btnLogin"] = "Entrar" });
    }

    /// <summary>Calls webservices.asmx/method by form POST and gives back the text inside &lt;string&gt;.</summary>
    public async Task<string> Service(string method, Dictionary<string, string> args)
    {
        var answer = await Http.PostAsync("webservices.asmx/" + method, new FormUrlEncodedContent(args));
        var xml = await answer.Content.ReadAsStringAsync();
        var m = Regex.Match(xml, "<string[^>]*>(.*)</string>", RegexOptions.Singleline);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : xml;
    }
}

/// <summary>The app's database, read through the SQL Server stand-in.</summary>
public static class Db
{
    const string Connection = "Data Source=127.0.0.1,1433;Initial Catalog=zaltator;User ID=zaltator;Password=zaltator;";

    public static object Scalar(string sql, params (string name, object value)[] args)
    {
        using var conn = new SqlConnection(Connection);
        conn.Open();
        var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    public static int Exec(string sql, params (string name, object value)[] args)
    {
        using var conn = new SqlConnection(Connection);
        conn.Open();
        var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteNonQuery();
    }
}
