// Stand-in for Microsoft SQL Server, speaking TDS and handing the work to PostgreSQL: T-SQL statements translated to PostgreSQL.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

enum K { Word, Str, Num, Param, Temp, QId, Op, Raw }

class Tok
{
    public K Kind; public string Text; public int Pos, End;
    public Tok(K kind, string text, int pos = 0, int end = 0) { Kind = kind; Text = text; Pos = pos; End = end; }
    public bool Is(string s) => (Kind == K.Word || Kind == K.Op) && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase);
    public bool IsAny(params string[] s) => s.Any(Is);
    public override string ToString() => Text;
}

static class Tsql
{
    static bool WordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#' || c == '@';

    public static List<Tok> Lex(string s)
    {
        var t = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i], d = i + 1 < n ? s[i + 1] : '\0';
            int start = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && d == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && d == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
            if ((c == 'N' || c == 'n') && d == '\'') { i++; c = '\''; }
            if (c == '\'')
            {
                int q = i++;
                while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') i += 2; else { i++; break; } } else i++; }
                t.Add(new Tok(K.Str, s[q..i], start, i));
            }
            else if (c == '[' || c == '"')
            {
                // A ]] inside a bracketed name is not read as an escaped bracket, as it is on SQL
                // Server, so the name ends at the first ].
                int e = s.IndexOf(c == '[' ? ']' : '"', i + 1);
                if (e < 0) e = n - 1;
                t.Add(new Tok(K.QId, s[(i + 1)..e], start, e + 1));
                i = e + 1;
            }
            else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
            {
                i++;
                while (i < n && WordChar(s[i])) i++;
                t.Add(new Tok(c == '@' ? K.Param : c == '#' ? K.Temp : K.Word, s[start..i], start, i));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                t.Add(new Tok(K.Num, s[start..i], start, i));
            }
            else
            {
                string two = s.Substring(i, Math.Min(2, n - i));
                int len = two is "<>" or "!=" or ">=" or "<=" or "::" or "||" or "!<" or "!>" ? 2 : 1;
                t.Add(new Tok(K.Op, s.Substring(i, len), start, i + len));
                i += len;
            }
        }
        return t;
    }

    public static List<List<Tok>> Split(List<Tok> t)
    {
        var all = new List<List<Tok>> { new() };
        foreach (var x in t)
            if (x.Is(";")) all.Add(new());
            else all[^1].Add(x);
        return all.Where(s => s.Count > 0).ToList();
    }

    public static string Emit(IEnumerable<Tok> toks)
    {
        var sb = new StringBuilder();
        Tok prev = null;
        foreach (var t in toks)
        {
            if (prev != null && !t.Is(".") && !prev.Is(".")) sb.Append(' ');
            sb.Append(t.Kind switch
            {
                K.QId => Regex.IsMatch(t.Text, "^[A-Za-z_][A-Za-z0-9_]*$") ? t.Text : "\"" + t.Text.ToLowerInvariant().Replace("\"", "\"\"") + "\"",
                K.Temp => "\"" + t.Text.ToLowerInvariant() + "\"",
                _ => t.Text,
            });
            prev = t;
        }
        return sb.ToString();
    }

    // Index of the ')' that closes the '(' at open.
    public static int Close(List<Tok> t, int open)
    {
        int depth = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].Is("(")) depth++;
            else if (t[i].Is(")") && --depth == 0) return i;
        }
        throw new FormatException("Incorrect syntax: missing ')'.");
    }

    // Token ranges [start, end) of the comma-separated parts between open and close.
    public static List<(int S, int E)> Parts(List<Tok> t, int from, int to)
    {
        var parts = new List<(int, int)>();
        int depth = 0, s = from;
        for (int i = from; i < to; i++)
        {
            if (t[i].Is("(")) depth++;
            else if (t[i].Is(")")) depth--;
            else if (depth == 0 && t[i].Is(",")) { parts.Add((s, i)); s = i + 1; }
        }
        parts.Add((s, to));
        return parts;
    }

    // First token at depth 0 in [from, to) that is one of the words.
    static int Find(List<Tok> t, int from, int to, params string[] words)
    {
        int depth = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].Is("(")) depth++;
            else if (t[i].Is(")")) depth--;
            else if (depth == 0 && t[i].IsAny(words)) return i;
        }
        return -1;
    }

    static List<Tok> L(string s) => Lex(s);
    static List<Tok> Cat(params IEnumerable<Tok>[] parts) => parts.SelectMany(p => p).ToList();
    static List<Tok> Range(List<Tok> t, int s, int e) => t.GetRange(s, e - s);

    public static string PgType(List<Tok> ty)
    {
        string args = ty.Count > 1 ? Emit(ty.Skip(1)) : "";
        // TINYINT and BIT both become smallint, so values outside 0 to 255 are kept here, where
        // SQL Server rejects them for tinyint and stores any nonzero bit as 1. UNIQUEIDENTIFIER
        // becomes citext, with no check of its form.
        return ty[0].Text.ToUpperInvariant() switch
        {
            "VARCHAR" or "NVARCHAR" or "CHAR" or "NCHAR" or "TEXT" or "NTEXT" or "SYSNAME" or "UNIQUEIDENTIFIER" => "citext",
            "INT" or "INTEGER" => "integer",
            "SMALLINT" or "TINYINT" or "BIT" => "smallint",
            "BIGINT" => "bigint",
            "NUMERIC" or "DECIMAL" => "numeric " + args,
            "MONEY" => "numeric(19,4)",
            "SMALLMONEY" => "numeric(10,4)",
            "FLOAT" => "double precision",
            "REAL" => "real",
            "DATETIME" or "DATETIME2" or "SMALLDATETIME" => "timestamp",
            "DATE" => "date",
            "TIME" => "time",
            "VARBINARY" or "BINARY" or "IMAGE" => "bytea",
            _ => Emit(ty),
        };
    }

    /// <summary>
    /// Only these CONVERT styles are known. Any other style, or any style with a non-text target,
    /// falls back to a plain cast, where SQL Server formats by many more styles.
    /// </summary>
    static readonly Dictionary<string, string> Styles = new()
    {
        ["101"] = "MM/DD/YYYY", ["103"] = "DD/MM/YYYY", ["104"] = "DD.MM.YYYY", ["106"] = "DD Mon YYYY",
        ["108"] = "HH24:MI:SS", ["112"] = "YYYYMMDD", ["120"] = "YYYY-MM-DD HH24:MI:SS", ["23"] = "YYYY-MM-DD",
    };

    public static string Translate(List<Tok> t)
    {
        t = new List<Tok>(t);
        // Table hints and the dbo schema.
        for (int i = t.Count - 1; i >= 0; i--)
        {
            if (t[i].Is("(") && i + 2 < t.Count && t[i + 1].Is("NOLOCK") && t[i + 2].Is(")"))
            {
                int s = i > 0 && t[i - 1].Is("WITH") ? i - 1 : i;
                t.RemoveRange(s, i + 3 - s);
                i = s;
            }
            else if (t[i].Is("dbo") && i + 1 < t.Count && t[i + 1].Is(".")) t.RemoveRange(i, 2);
        }
        if (t[0].Is("DELETE") && t.Count > 1 && !t[1].Is("FROM")) t.Insert(1, new Tok(K.Word, "FROM"));
        if (t[0].Is("INSERT") && t.Count > 1 && !t[1].Is("INTO")) t.Insert(1, new Tok(K.Word, "INTO"));
        Functions(t);
        if (t[0].Is("CREATE") && t.Count > 2 && t[1].Is("TABLE"))
        {
            CreateTable(t);
            if (t[2].Kind == K.Temp) t.Insert(1, new Tok(K.Word, "TEMP"));
        }
        SelectInto(t);
        EmptyInUnion(t);
        Top(t);
        if (t[0].Is("UPDATE")) t = UpdateFrom(t);
        return Emit(t);
    }

    static void Functions(List<Tok> t)
    {
        for (int i = t.Count - 2; i >= 0; i--)
        {
            if (t[i].Kind != K.Word || !t[i + 1].Is("(")) continue;
            string f = t[i].Text.ToUpperInvariant();
            if (f == "ISNULL") t[i] = new Tok(K.Word, "coalesce");
            else if (f is "DATEDIFF" or "DATEADD" or "DATEPART")
            {
                int close = Close(t, i + 1);
                var parts = Parts(t, i + 2, close);
                // A date written as a number of days since 1900-01-01 (DATEDIFF(day, 0, x)).
                for (int p = parts.Count - 1; p >= 1; p--)
                    if (parts[p].E - parts[p].S == 1 && t[parts[p].S].Kind == K.Num && (f != "DATEADD" || p == 2))
                        t[parts[p].S] = new Tok(K.Str, "'" + new DateTime(1900, 1, 1).AddDays(double.Parse(t[parts[p].S].Text, CultureInfo.InvariantCulture)).ToString("yyyyMMdd") + "'");
                if (t[i + 2].Kind == K.Word) t[i + 2] = new Tok(K.Str, "'" + t[i + 2].Text.ToLowerInvariant() + "'");
            }
            else if (f == "CONVERT")
            {
                int close = Close(t, i + 1);
                var parts = Parts(t, i + 2, close);
                if (parts.Count < 2) continue;
                string type = PgType(Range(t, parts[0].S, parts[0].E));
                var expr = Range(t, parts[1].S, parts[1].E);
                string style = parts.Count > 2 ? Emit(Range(t, parts[2].S, parts[2].E)) : null;
                var rep = style != null && type == "citext" && Styles.TryGetValue(style, out var fmt)
                    ? Cat(L("CAST ( to_char ( CAST ("), expr, L($"AS timestamp ) , '{fmt}' ) AS citext )"))
                    : Cat(L("CAST ("), expr, L($"AS {type} )"));
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, rep);
            }
            else if (f == "CAST")
            {
                int close = Close(t, i + 1);
                int a = -1;
                for (int j = i + 2, depth = 0; j < close; j++)
                {
                    if (t[j].Is("(")) depth++;
                    else if (t[j].Is(")")) depth--;
                    else if (depth == 0 && t[j].Is("AS")) a = j;
                }
                if (a < 0) continue;
                var type = L(PgType(Range(t, a + 1, close)));
                t.RemoveRange(a + 1, close - a - 1);
                t.InsertRange(a + 1, type);
            }
        }
    }

    // CREATE TABLE: SQL Server column types to PostgreSQL ones (text as citext, so comparisons ignore case).
    static void CreateTable(List<Tok> t)
    {
        int open = t.FindIndex(x => x.Is("("));
        if (open < 0) return;
        int close = Close(t, open);
        t.RemoveRange(close + 1, t.Count - close - 1);
        var parts = Parts(t, open + 1, close);
        for (int p = parts.Count - 1; p >= 0; p--)
        {
            var (s, e) = parts[p];
            if (t[s].IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX"))
            {
                for (int j = e - 1; j >= s; j--) if (t[j].IsAny("CLUSTERED", "NONCLUSTERED")) t.RemoveAt(j);
                continue;
            }
            // CLUSTERED, NONCLUSTERED, ROWGUIDCOL and COLLATE are dropped from column definitions,
            // so the index kind and column collation that SQL Server would apply have no effect.
            for (int j = e - 1; j > s; j--)
            {
                if (t[j].IsAny("CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL")) t.RemoveAt(j);
                else if (t[j].Is("COLLATE")) t.RemoveRange(j, 2);
                else if (t[j].Is("IDENTITY"))
                {
                    int end = j + 1 < t.Count && t[j + 1].Is("(") ? Close(t, j + 1) + 1 : j + 1;
                    t.RemoveRange(j, end - j);
                    t.InsertRange(j, L("GENERATED BY DEFAULT AS IDENTITY"));
                }
            }
            int te = s + 2 < t.Count && t[s + 2].Is("(") ? Close(t, s + 2) + 1 : s + 2;
            var type = L(PgType(Range(t, s + 1, te)));
            t.RemoveRange(s + 1, te - s - 1);
            t.InsertRange(s + 1, type);
        }
    }

    // SELECT ... INTO #t FROM ... becomes CREATE TEMP TABLE "#t" AS SELECT ... FROM ...
    static void SelectInto(List<Tok> t)
    {
        if (!t[0].Is("SELECT")) return;
        int i = Find(t, 0, t.Count, "INTO");
        if (i < 0 || i + 1 >= t.Count) return;
        var name = t[i + 1];
        t.RemoveRange(i, 2);
        t.InsertRange(0, Cat(L(name.Kind == K.Temp ? "CREATE TEMP TABLE" : "CREATE TABLE"), new[] { name }, L("AS")));
    }

    // SELECT '' alias ... UNION: SQL Server reads the empty string as the type of the other branches (0 for a number);
    // PostgreSQL cannot read '' as a number, so such an item becomes NULL.
    static void EmptyInUnion(List<Tok> t)
    {
        if (!t.Any(x => x.Is("UNION"))) return;
        for (int k = 1; k + 1 < t.Count; k++)
            if (t[k].Kind == K.Str && t[k].Text == "''" && t[k - 1].IsAny("SELECT", ",") && t[k + 1].Kind == K.Word)
                t[k] = new Tok(K.Word, "NULL");
    }

    // SELECT TOP n ... becomes SELECT ... LIMIT n at the end of the same select; a branch of a UNION gets parentheses.
    static void Top(List<Tok> t)
    {
        while (true)
        {
            int i = -1, j = 0;
            for (int k = 0; k < t.Count - 1 && i < 0; k++)
            {
                if (!t[k].Is("SELECT")) continue;
                j = t[k + 1].IsAny("DISTINCT", "ALL") ? k + 2 : k + 1;
                if (j < t.Count && t[j].Is("TOP")) i = k;
            }
            if (i < 0) return;
            List<Tok> n;
            // Only the count after TOP is taken, so TOP ... PERCENT and WITH TIES, which SQL
            // Server supports, are not translated.
            if (t[j + 1].Is("(")) { int c = Close(t, j + 1); n = Range(t, j + 2, c); t.RemoveRange(j, c + 1 - j); }
            else { n = Range(t, j + 1, j + 2); t.RemoveRange(j, 2); }
            int end = t.Count, order = -1, depth = 0;
            bool unionAfter = false, unionBefore = false;
            for (int p = i + 1; p < t.Count; p++)
            {
                if (t[p].Is("(")) depth++;
                else if (t[p].Is(")")) { if (depth == 0) { end = p; break; } depth--; }
                else if (depth == 0 && t[p].IsAny("UNION", "EXCEPT", "INTERSECT")) { end = p; unionAfter = true; break; }
                else if (depth == 0 && t[p].Is("ORDER")) order = p;
            }
            depth = 0;
            for (int p = i - 1; p >= 0; p--)
            {
                if (t[p].Is(")")) depth++;
                else if (t[p].Is("(")) { if (depth == 0) break; depth--; }
                else if (depth == 0 && t[p].IsAny("UNION", "EXCEPT", "INTERSECT")) { unionBefore = true; break; }
            }
            if (unionAfter || unionBefore)
            {
                int e = !unionAfter && order >= 0 ? order : end;
                t.InsertRange(e, Cat(L("LIMIT"), n, L(")")));
                t.Insert(i, new Tok(K.Op, "("));
            }
            else t.InsertRange(end, Cat(L("LIMIT"), n));
        }
    }

    // UPDATE a SET ... FROM a JOIN b ON c WHERE w  becomes  UPDATE a SET ... FROM b WHERE c AND (w);
    // UPDATE x SET ... FROM T x, b WHERE w  becomes  UPDATE T x SET ... FROM b WHERE w.
    static List<Tok> UpdateFrom(List<Tok> t)
    {
        int set = Find(t, 1, t.Count, "SET");
        int from = set < 0 ? -1 : Find(t, set, t.Count, "FROM");
        if (from < 0) return t;
        int where = Find(t, from, t.Count, "WHERE");
        if (where < 0) where = t.Count;
        string target = Emit(Range(t, 1, set)).Replace("\"", "");
        // The first item of FROM: name [AS] [alias].
        int k = from + 1;
        int itemEnd = k;
        while (itemEnd < where && !t[itemEnd].IsAny(",", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS")) itemEnd++;
        var item = Range(t, k, itemEnd);
        string name = Emit(item.Take(1)).Replace("\"", ""), alias = Emit(item.Skip(item.Count - 1)).Replace("\"", "");
        if (!target.Equals(name, StringComparison.OrdinalIgnoreCase) && !target.Equals(alias, StringComparison.OrdinalIgnoreCase)) return t;
        var rest = Range(t, itemEnd, where);
        var cond = new List<Tok>();
        if (rest.Count > 0 && rest[0].Is(",")) rest.RemoveAt(0);
        else if (rest.Count > 0)
        {
            int join = rest.FindIndex(x => x.Is("JOIN"));
            int on = Find(rest, join, rest.Count, "ON");
            int next = Find(rest, on + 1, rest.Count, "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS");
            if (next < 0) next = rest.Count;
            cond = Range(rest, on + 1, next);
            rest = Cat(Range(rest, join + 1, on), Range(rest, next, rest.Count));
        }
        // SET a.col = ... : PostgreSQL takes the bare column.
        var sets = Range(t, set, from);
        for (int i = sets.Count - 4; i >= 1; i--)
            if ((sets[i - 1].Is("SET") || sets[i - 1].Is(",")) && sets[i + 1].Is(".") && sets[i + 3].Is("="))
                sets.RemoveRange(i, 2);
        var o = Cat(L("UPDATE"), item, sets);
        if (rest.Count > 0) o = Cat(o, L("FROM"), rest);
        var w = Range(t, Math.Min(where + 1, t.Count), t.Count);
        if (cond.Count > 0 && where < t.Count) o = Cat(o, L("WHERE ("), cond, L(") AND ("), w, L(")"));
        else if (cond.Count > 0) o = Cat(o, L("WHERE"), cond);
        else if (where < t.Count) o = Cat(o, L("WHERE"), w);
        return o;
    }
}
