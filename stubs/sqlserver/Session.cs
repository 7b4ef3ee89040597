// Stand-in for Microsoft SQL Server, speaking TDS and handing the work to PostgreSQL: one client connection, its batches, RPCs, procedures, transactions.
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn;

class Session : IDisposable
{
    public static string Pg;
    public static bool Verbose;
    readonly NpgsqlConnection conn;
    NpgsqlTransaction tx;
    long txId;
    public string LastError;

    public Session() { conn = new NpgsqlConnection(Pg); conn.Open(); }
    public void Dispose() => conn.Dispose();

    public static void Serve(TcpClient client)
    {
        Session s = null;
        int packetSize = 4096;
        try
        {
            using var ns = client.GetStream();
            while (true)
            {
                var (type, status, data) = Tds.Read(ns);
                if (data == null) return;
                if (type == 0x12) { Tds.Send(ns, Tds.Prelogin(), packetSize); continue; }
                var w = new Tds();
                if ((status & 0x18) != 0) s?.Reset();
                switch (type)
                {
                    case 0x10:
                        {
                            int size = BitConverter.ToInt32(data, 8);
                            int ib = BitConverter.ToUInt16(data, 68), cch = BitConverter.ToUInt16(data, 70);
                            string db = cch > 0 ? Encoding.Unicode.GetString(data, ib, cch * 2) : "zaltator";
                            s = new Session();
                            // The user name and password in the login are never read, so every
                            // login is accepted. The database name is only echoed back while all
                            // work goes to the PostgreSQL database in Pg; SQL Server checks the
                            // credentials and opens the named database.
                            w.Login(db, size is >= 512 and <= 32767 ? size : 4096);
                            Tds.Send(ns, w.Finish(), packetSize);
                            packetSize = size is >= 512 and <= 32767 ? size : 4096;
                            continue;
                        }
                    case 0x01: s.Batch(Encoding.Unicode.GetString(data, Headers(data), data.Length - Headers(data)), new(), w, false); break;
                    case 0x03: s.Rpc(new Rd(data, Headers(data)), w); break;
                    case 0x0E: s.Transaction(new Rd(data, Headers(data)), w); break;
                    case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                    default: w.Error($"TDS message type {type} is not supported."); break;
                }
                Tds.Send(ns, w.Finish(), packetSize);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine("[sqlserver] connection ended: " + e); }
        finally { s?.Dispose(); client.Close(); }
    }

    static int Headers(byte[] data) => data.Length >= 4 ? BitConverter.ToInt32(data, 0) : 0;

    void Reset()
    {
        tx?.Rollback(); tx = null;
        using var cmd = new NpgsqlCommand("DISCARD TEMP", conn);
        cmd.ExecuteNonQuery();
    }

    void Transaction(Rd r, Tds w)
    {
        int request = r.U16();
        var id = BitConverter.GetBytes(txId);
        if (request == 5)
        {
            // A BEGIN inside an open transaction keeps the one PostgreSQL transaction, and one
            // commit or rollback then ends it all, whereas SQL Server nests them and only the
            // outermost commit ends the transaction.
            tx ??= conn.BeginTransaction();
            id = BitConverter.GetBytes(++txId);
            w.EnvChange(8, id, Array.Empty<byte>());
        }
        else if (request == 7 || request == 8)
        {
            try
            {
                if (request == 7) tx?.Commit(); else tx?.Rollback();
                w.EnvChange(request == 7 ? 9 : 10, Array.Empty<byte>(), id);
            }
            catch (Exception e) { w.Error(Message(e)); }
            finally { tx = null; }
        }
        w.Done(0xFD, 0, 0, 0);
    }

    // sp_executesql (procedure id 10) or a stored procedure by name, with its parameters.
    void Rpc(Rd r, Tds w)
    {
        int len = r.U16();
        // Only procedure id 10 is known. Any other id, such as those of sp_prepare or sp_execute,
        // becomes the name ? and fails as an unknown procedure, while SQL Server runs them.
        string name = len == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Utf16(len * 2);
        r.U16();
        var pars = new List<(string Name, object Value)>();
        while (r.More)
        {
            string pn = r.BVar();
            r.U8();
            pars.Add((pn, r.Value()));
        }
        bool ok;
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var args = pars.Skip(2).ToDictionary(p => p.Name.ToLowerInvariant(), p => Rd.Literal(p.Value));
            ok = Batch(pars[0].Value as string ?? "", args, w, true);
        }
        else
        {
            var named = pars.Where(p => p.Name != "").ToDictionary(p => p.Name.ToLowerInvariant(), p => Rd.Literal(p.Value));
            ok = Call(name, named, pars.Where(p => p.Name == "").Select(p => Rd.Literal(p.Value)).ToList(), w);
        }
        w.ReturnStatus(ok ? 0 : -6);
        w.Done(0xFE, ok ? 0 : 2, 0, 0);
    }

    public bool Batch(string sql, Dictionary<string, string> args, Tds w, bool inProc)
    {
        int done = inProc ? 0xFF : 0xFD;
        List<Tok> toks;
        try { toks = Tsql.Lex(sql); }
        catch (Exception e) { return Fail(w, done, e.Message); }
        if (toks.Count > 2 && toks[0].IsAny("CREATE", "ALTER") && toks[1].IsAny("PROC", "PROCEDURE"))
            return Define(sql, toks, w, done);
        foreach (var st in Tsql.Split(toks))
            if (!Statement(st, args, w, inProc)) return false;
        return true;
    }

    bool Statement(List<Tok> t, Dictionary<string, string> args, Tds w, bool inProc)
    {
        int done = inProc ? 0xFF : 0xFD;
        bool exec = t[0].IsAny("EXEC", "EXECUTE");
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].Kind != K.Param || (exec && i + 1 < t.Count && t[i + 1].Is("="))) continue;
            if (!args.TryGetValue(t[i].Text.ToLowerInvariant(), out var lit))
                return Fail(w, done, $"Must declare the scalar variable \"{t[i].Text}\".");
            // Parameter values are pasted into the statement as literal text before translation,
            // where SQL Server binds them as typed parameters.
            t[i] = new Tok(K.Raw, lit);
        }
        // SET options, and ALTER TABLE ... [NO]CHECK CONSTRAINT (no foreign keys here), change nothing.
        bool alterCheck = t[0].Is("ALTER") && t.Count > 4 && t.Any(x => x.IsAny("NOCHECK", "CHECK")) && t.Any(x => x.Is("CONSTRAINT")) && !t.Any(x => x.Is("ADD"));
        // USE and PRINT are swallowed too: the database does not change and no message reaches the
        // client, unlike SQL Server.
        if (t[0].IsAny("SET", "USE", "PRINT", "BEGIN", "END") || alterCheck)
        {
            w.Done(done, 0, 0, 0);
            return true;
        }
        if (exec) return Exec(t, w);
        if (t.Count == 3 && t[0].Is("DROP") && t[1].IsAny("PROC", "PROCEDURE"))
            return Run("DELETE FROM sqlserver_procs WHERE name = @n", w, done, ProcName(t[2].Text));
        string pg;
        try { pg = Tsql.Translate(t); }
        catch (Exception e) { return Fail(w, done, e.Message); }
        return Run(pg, w, done, null);
    }

    bool Run(string pg, Tds w, int done, string nameParam)
    {
        if (Verbose) Console.WriteLine("[sqlserver] " + pg);
        try
        {
            tx?.Save("stmt");
            using var cmd = new NpgsqlCommand(pg, conn, tx);
            if (nameParam != null) cmd.Parameters.AddWithValue("n", nameParam);
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount > 0)
                {
                    var rows = new List<object[]>();
                    while (r.Read()) { var v = new object[r.FieldCount]; r.GetValues(v); rows.Add(v); }
                    var cols = Enumerable.Range(0, r.FieldCount).Select(i => Col.For(r.GetName(i), r.GetFieldType(i), rows, i)).ToArray();
                    w.ColMeta(cols);
                    foreach (var row in rows) w.Row(cols, row);
                    w.Done(done, 0x10, 0xC1, rows.Count);
                }
                else
                {
                    r.Close();
                    string verb = pg.TrimStart()[..Math.Min(6, pg.TrimStart().Length)].ToUpperInvariant();
                    if (r.RecordsAffected >= 0) w.Done(done, 0x10, verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0xC3, r.RecordsAffected);
                    else w.Done(done, 0, 0, 0);
                }
            }
            tx?.Release("stmt");
            return true;
        }
        catch (Exception e) when (e is not IOException)
        {
            try { tx?.Rollback("stmt"); } catch (Exception) { }
            Console.Error.WriteLine($"[sqlserver] error: {Message(e)}\n  in: {pg}");
            return Fail(w, done, Message(e));
        }
    }

    static string Message(Exception e) => e is PostgresException p ? p.MessageText : e.Message;

    bool Fail(Tds w, int done, string msg)
    {
        LastError = msg;
        w.Error(msg);
        w.Done(done, 2, 0, 0);
        return false;
    }

    static string ProcName(string name) => name.Split('.')[^1].Trim('[', ']');

    // CREATE PROCEDURE name @a type [= default], ... AS [BEGIN] statements; ... [END]: kept as T-SQL.
    bool Define(string sql, List<Tok> t, Tds w, int done)
    {
        int n = 2;
        while (n + 2 < t.Count && t[n + 1].Is(".")) n += 2;
        int a = t.FindIndex(n, x => x.Is("AS"));
        if (a < 0) return Fail(w, done, "Incorrect syntax near the procedure's name.");
        string pars = sql[t[n].End..t[a].Pos].Trim();
        if (pars.StartsWith('(') && pars.EndsWith(')')) pars = pars[1..^1];
        var body = t.Skip(a + 1).ToList();
        int bs = body.Count > 0 ? body[0].Pos : sql.Length, be = sql.Length;
        if (body.Count > 1 && body[0].Is("BEGIN") && body[^1].Is("END")) { bs = body[0].End; be = body[^1].Pos; }
        try
        {
            using var cmd = new NpgsqlCommand("INSERT INTO sqlserver_procs VALUES (@n, @p, @b) ON CONFLICT (name) DO UPDATE SET params = excluded.params, body = excluded.body", conn, tx);
            cmd.Parameters.AddWithValue("n", ProcName(t[n].Text));
            cmd.Parameters.AddWithValue("p", pars);
            cmd.Parameters.AddWithValue("b", sql[bs..be]);
            cmd.ExecuteNonQuery();
        }
        catch (Exception e) { return Fail(w, done, Message(e)); }
        w.Done(done, 0, 0, 0);
        return true;
    }

    // EXEC [@r =] name [@a =] value, ...
    bool Exec(List<Tok> t, Tds w)
    {
        int i = 1;
        if (t.Count > 3 && t[2].Is("=") && (t[1].Kind == K.Raw || t[1].Kind == K.Param)) i = 3;
        var name = new StringBuilder(t[i].Text);
        while (i + 2 < t.Count && t[i + 1].Is(".")) { i += 2; name.Append('.').Append(t[i].Text); }
        var named = new Dictionary<string, string>();
        var positional = new List<string>();
        if (i + 1 < t.Count)
            foreach (var (s, e) in Tsql.Parts(t, i + 1, t.Count))
            {
                if (e - s > 2 && t[s].Kind == K.Param && t[s + 1].Is("="))
                    named[t[s].Text.ToLowerInvariant()] = Tsql.Emit(t.GetRange(s + 2, e - s - 2));
                else positional.Add(Tsql.Emit(t.GetRange(s, e - s)));
            }
        bool ok = Call(name.ToString(), named, positional, w);
        w.ReturnStatus(ok ? 0 : -6);
        w.Done(0xFE, ok ? 0 : 2, 0, 0);
        return ok;
    }

    bool Call(string name, Dictionary<string, string> named, List<string> positional, Tds w)
    {
        string pars, body;
        try
        {
            using var cmd = new NpgsqlCommand("SELECT params, body FROM sqlserver_procs WHERE name = @n", conn, tx);
            cmd.Parameters.AddWithValue("n", ProcName(name));
            using var r = cmd.ExecuteReader();
            if (!r.Read()) return Fail(w, 0xFF, $"Could not find stored procedure '{name}'.");
            (pars, body) = (r.GetString(0), r.GetString(1));
        }
        catch (Exception e) { return Fail(w, 0xFF, Message(e)); }
        var args = new Dictionary<string, string>();
        var pt = Tsql.Lex(pars);
        int k = 0;
        if (pt.Count > 0)
            foreach (var (s, e) in Tsql.Parts(pt, 0, pt.Count))
            {
                string pn = pt[s].Text.ToLowerInvariant();
                int eq = pt.FindIndex(s, e - s, x => x.Is("="));
                string def = eq < 0 ? "NULL" : Tsql.Emit(pt.GetRange(eq + 1, e - eq - 1).Where(x => !x.IsAny("OUTPUT", "OUT")));
                // OUTPUT parameters act as plain inputs and no output values are sent back,
                // whereas SQL Server returns them to the caller after the procedure.
                args[pn] = named.TryGetValue(pn, out var v) ? v : k < positional.Count ? positional[k] : def;
                k++;
            }
        return Batch(body, args, w, true);
    }

    // Loads a T-SQL file through the same translation, batch by batch (batches split on lines GO).
    public void Load(string path)
    {
        foreach (var batch in Regex.Split(File.ReadAllText(path), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            if (batch.Trim().Length > 0 && !Batch(batch, new(), new Tds(), false))
                throw new Exception($"{path}: {LastError}\n{batch.Trim()}");
    }

    public void Sql(string sql)
    {
        using var cmd = new NpgsqlCommand(sql, conn);
        cmd.ExecuteNonQuery();
        conn.ReloadTypes(); // citext may be new
    }
}
