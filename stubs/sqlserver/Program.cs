// Stand-in for Microsoft SQL Server, speaking TDS and handing the work to PostgreSQL: start-up, loading, listening on 127.0.0.1:1433.
// Usage: SqlServerStandIn [--pg "npgsql connection string"] [--port 1433] [--load file.sql ...]
// --load recreates the PostgreSQL schema "public" (an empty database), then loads the T-SQL files before listening.
// Environment: SQLSERVER_PG (default connection string below), SQLSERVER_LOG=all (log every translated statement).
using System.Net;
using System.Net.Sockets;
using Npgsql;
using SqlServerStandIn;

string pg = Environment.GetEnvironmentVariable("SQLSERVER_PG") ?? "Host=127.0.0.1;Port=5432;Database=zaltator;Username=zaltator;Password=zaltator";
int port = 1433;
var load = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--pg") pg = args[++i];
    else if (args[i] == "--port") port = int.Parse(args[++i]);
    else if (args[i] == "--load") while (i + 1 < args.Length && !args[i + 1].StartsWith("--")) load.Add(args[++i]);
}
var csb = new NpgsqlConnectionStringBuilder(pg) { Pooling = false };
csb.Timezone ??= TimeZoneInfo.Local.Id; // GETDATE() gives the machine's local time, as the app's DateTime.Now does
Session.Pg = csb.ConnectionString;
Session.Verbose = Environment.GetEnvironmentVariable("SQLSERVER_LOG") == "all";

using (var s = new Session())
{
    if (load.Count > 0) s.Sql("DROP SCHEMA IF EXISTS public CASCADE; CREATE SCHEMA public");
    s.Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "setup.sql")));
    foreach (var f in load)
    {
        try { s.Load(f); }
        catch (Exception e) { Console.Error.WriteLine("[sqlserver] load failed: " + e.Message); return 1; }
        Console.WriteLine("[sqlserver] loaded " + f);
    }
    // Rows loaded with explicit identity values: move each identity past the highest value.
    s.Sql(@"DO $$ DECLARE r record; BEGIN
        FOR r IN SELECT table_name t, column_name c FROM information_schema.columns WHERE table_schema = current_schema() AND is_identity = 'YES' LOOP
          EXECUTE format('SELECT setval(pg_get_serial_sequence(%L, %L), coalesce(max(%I), 0) + 1, false) FROM %I', r.t, r.c, r.c, r.t);
        END LOOP; END $$");
}

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"[sqlserver] listening on 127.0.0.1:{port}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => Session.Serve(client)) { IsBackground = true }.Start();
}
