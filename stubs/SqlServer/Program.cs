// Stand-in for SQL Server: no SQL Server can be had on this machine, so this program speaks TDS to
// SQL Server clients (here: Mono's System.Data.SqlClient) and runs their T-SQL on PostgreSQL.
// This file: settings, start-up (database, compat.sql, schema), the listener, and the catalog of
// original name spellings and stored procedures.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433; string pgConn = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        string database = "vuewebapi"; var schemas = new List<string>(); bool fresh = false, log = false;
        for (int i = 0; i < args.Length; i++)
        {
            string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
            switch (args[i])
            {
                case "--port": port = int.Parse(Next()); break;
                case "--pg": pgConn = Next(); break;
                case "--database": database = Next(); break;
                case "--schema": schemas.Add(Next()); break; // several: applied in order
                case "--fresh": fresh = true; break;
                case "--log": log = true; break;
                case "-h": case "--help":
                    Console.WriteLine("SqlServerStandIn [--port 1433] [--pg \"Host=...;Username=...;Password=...\"] [--database vuewebapi]\n" +
                                      "                 [--schema db/schema.sql]... [--fresh] [--log]");
                    return 0;
                default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
            }
        }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        if (schemas.Count == 0) schemas.Add(FindSchema());

        // the database: created if missing (dropped first with --fresh)
        bool isNew;
        var admin = new NpgsqlConnectionStringBuilder(pgConn) { Database = "postgres", Pooling = false };
        using (var c = new NpgsqlConnection(admin.ConnectionString))
        {
            c.Open();
            if (fresh) Exec(c, $"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)");
            using (var q = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @n", c))
            { q.Parameters.AddWithValue("n", database); isNew = q.ExecuteScalar() == null; }
            if (isNew) Exec(c, $"CREATE DATABASE \"{database}\" ENCODING 'UTF8' TEMPLATE template0");
        }
        var cs = new NpgsqlConnectionStringBuilder(pgConn) { Database = database, IncludeErrorDetail = true, Timezone = LocalTimeZone() };
        if (!pgConn.Contains("Pool Size", StringComparison.OrdinalIgnoreCase)) cs.MaxPoolSize = 60; // PostgreSQL allows 100 connections
        var cat = new Catalog(cs.ConnectionString, database);
        using (var c = new NpgsqlConnection(cat.ConnString))
        {
            c.Open();
            Exec(c, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "compat.sql")));
            cat.Load(c);
            if (isNew)
            {
                foreach (var schema in schemas)
                    if (schema != null && File.Exists(schema)) ApplySchema(cat, c, schema, log);
                    else Console.WriteLine($"no schema file found ({schema ?? "db/schema.sql"}); database left empty");
            }
        }

        // Binds to the loopback address only, so clients on other machines cannot connect, unlike
        // a SQL Server instance with TCP enabled on all its addresses.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start(100);
        Console.WriteLine($"listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var session = new Session(cat, client.GetStream(), log);
            new Thread(session.Run) { IsBackground = true, Name = "tds" }.Start();
        }
    }

    static void Exec(NpgsqlConnection c, string sql) { using var cmd = new NpgsqlCommand(sql, c); cmd.ExecuteNonQuery(); }

    static string LocalTimeZone()
    {
        var id = TimeZoneInfo.Local.Id;
        return id.Contains('/') || id == "UTC" ? id : "UTC";
    }

    /// <summary>db/schema.sql from the current directory, else from the repository above the program.</summary>
    static string FindSchema()
    {
        var cwd = Path.GetFullPath(Path.Combine("db", "schema.sql"));
        if (File.Exists(cwd)) return cwd;
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            var f = Path.Combine(d.FullName, "db", "schema.sql");
            if (File.Exists(f)) return f;
        }
        return null;
    }

    /// <summary>Runs the T-SQL schema file batch by batch (batches end at lines holding only GO).</summary>
    static void ApplySchema(Catalog cat, NpgsqlConnection c, string path, bool log)
    {
        var text = File.ReadAllText(path);
        // A count after GO is accepted by the pattern, but each batch still runs only once,
        // whereas sqlcmd and SSMS repeat a batch that many times.
        var batches = Regex.Split(text, @"^[ \t]*GO[ \t]*(?:\d+[ \t]*)?;?[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        int ok = 0;
        var s = new Session(cat, c, log);
        var todo = batches.Where(b => !string.IsNullOrWhiteSpace(b)).ToList();
        var errors = new Dictionary<string, string>();
        // Unlike sqlcmd, which runs each batch once in file order, failed batches here get one
        // more run after all the others; the loop stops early when a pass succeeds at nothing.
        for (int pass = 0; pass < 2 && todo.Count > 0; pass++) // a second pass for batches that needed later ones
        {
            var failed = new List<string>();
            foreach (var b in todo)
                try { s.RunText(b, new Scope()); ok++; }
                catch (Exception e) { failed.Add(b); errors[b] = e.Message; }
            if (failed.Count == todo.Count) break;
            todo = failed;
        }
        foreach (var b in todo) Console.Error.WriteLine($"schema: batch failed: {errors[b]}\n---\n{b.Trim()}\n---");
        int failedCount = todo.Count;
        Catalog.ResyncIdentities(c, null);
        Console.WriteLine($"schema {path}: {ok} batches applied, {failedCount} failed");
    }
}

/// <summary>What the stand-in knows beyond PostgreSQL's catalog: the original spelling (and T-SQL type)
/// of tables and columns, and the stored procedures. Both are kept in the database too (__cols, __procs).</summary>
sealed class Catalog
{
    public readonly string ConnString, Database;
    readonly object gate = new();
    readonly Dictionary<string, string> names = new();
    readonly Dictionary<(string, string), (string Spelling, string Type)> cols = new();
    Dictionary<(uint, short), (string Spelling, string Type)> byOid = new();
    volatile bool dirty = true;
    readonly ConcurrentDictionary<string, ProcDef> procs = new();
    readonly ConcurrentDictionary<string, BlockS> bodies = new();

    public Catalog(string connString, string database) { ConnString = connString; Database = database; }

    public void Load(NpgsqlConnection c)
    {
        using (var cmd = new NpgsqlCommand("SELECT tbl, col, spelling, sqltype FROM __cols", c))
        using (var r = cmd.ExecuteReader())
            while (r.Read()) Remember(r.GetString(0), r.GetString(1), r.GetString(2), r.IsDBNull(3) ? null : r.GetString(3));
        using (var cmd = new NpgsqlCommand("SELECT def FROM __procs", c))
        using (var r = cmd.ExecuteReader())
            while (r.Read())
                try { var p = Parser.ParseProc(r.GetString(0)); procs[p.Name] = p; }
                catch (Exception e) { Console.Error.WriteLine($"stored procedure not loaded: {e.Message}"); }
    }

    void Remember(string tbl, string col, string spelling, string type)
    {
        lock (gate)
        {
            cols[(tbl, col)] = (spelling, type);
            names[col == "" ? tbl : col] = spelling;
            dirty = true;
        }
    }

    public void AddTable(NpgsqlConnection c, string table, List<(string Col, string Type)> columns)
    {
        var t = table.ToLowerInvariant();
        var rows = new List<(string, string, string)> { ("", table, null) };
        rows.AddRange(columns.Select(x => (x.Col.ToLowerInvariant(), x.Col, x.Type)));
        foreach (var (col, spelling, type) in rows)
        {
            Remember(t, col, spelling, type);
            using var cmd = new NpgsqlCommand("INSERT INTO __cols VALUES (@t, @c, @s, @y) ON CONFLICT (tbl, col) DO UPDATE SET spelling = EXCLUDED.spelling, sqltype = EXCLUDED.sqltype", c);
            cmd.Parameters.AddWithValue("t", t); cmd.Parameters.AddWithValue("c", col);
            cmd.Parameters.AddWithValue("s", spelling); cmd.Parameters.AddWithValue("y", (object)type ?? DBNull.Value);
            cmd.ExecuteNonQuery();
        }
    }

    public void Invalidate() => dirty = true;

    public string Spell(string lower) { lock (gate) return names.TryGetValue(lower, out var s) ? s : null; }

    /// <summary>Original spelling of a result column that PostgreSQL traced to a table column.</summary>
    public (string Spelling, string Type)? Column(uint oid, short att)
    {
        if (dirty)
        {
            using var c = new NpgsqlConnection(ConnString); c.Open();
            var map = new Dictionary<(uint, short), (string, string)>();
            using (var cmd = new NpgsqlCommand(@"SELECT c.oid, c.relname, a.attnum, a.attname FROM pg_class c
                JOIN pg_namespace n ON n.oid = c.relnamespace JOIN pg_attribute a ON a.attrelid = c.oid
                WHERE n.nspname = 'public' AND a.attnum > 0 AND NOT a.attisdropped AND c.relkind IN ('r','v','m','p')", c))
            using (var r = cmd.ExecuteReader())
                lock (gate)
                    while (r.Read())
                        if (cols.TryGetValue((r.GetString(1), r.GetString(3)), out var info))
                            map[((uint)r.GetFieldValue<uint>(0), r.GetInt16(2))] = (info.Spelling, info.Type);
            lock (gate) { byOid = map; dirty = false; }
        }
        lock (gate) return byOid.TryGetValue((oid, att), out var v) ? v : null;
    }

    public ProcDef Proc(string name) => procs.TryGetValue(name, out var p) ? p : null;
    public BlockS Body(ProcDef p) => bodies.GetOrAdd(p.Text, _ => Parser.Parse(p.Body));

    public void SaveProc(NpgsqlConnection c, ProcDef p)
    {
        using (var cmd = new NpgsqlCommand("INSERT INTO __procs VALUES (@n, @d) ON CONFLICT (name) DO UPDATE SET def = EXCLUDED.def", c))
        { cmd.Parameters.AddWithValue("n", p.Name); cmd.Parameters.AddWithValue("d", p.Text); cmd.ExecuteNonQuery(); }
        procs[p.Name] = p;
    }

    public bool DropProc(NpgsqlConnection c, string name)
    {
        using (var cmd = new NpgsqlCommand("DELETE FROM __procs WHERE name = @n", c))
        { cmd.Parameters.AddWithValue("n", name); cmd.ExecuteNonQuery(); }
        return procs.TryRemove(name, out _);
    }

    /// <summary>Moves identity sequences past the highest id in their table (after rows were inserted
    /// with explicit ids, as SET IDENTITY_INSERT ... ON allows).</summary>
    public static void ResyncIdentities(NpgsqlConnection c, string table)
    {
        var list = new List<(string T, string C)>();
        using (var cmd = new NpgsqlCommand(@"SELECT table_name, column_name FROM information_schema.columns
            WHERE table_schema = 'public' AND is_identity = 'YES' AND (@t::text IS NULL OR table_name = lower(@t))", c))
        {
            cmd.Parameters.AddWithValue("t", (object)table ?? DBNull.Value);
            using var r = cmd.ExecuteReader();
            while (r.Read()) list.Add((r.GetString(0), r.GetString(1)));
        }
        foreach (var (t, col) in list)
        {
            var sql = $"SELECT setval(pg_get_serial_sequence('{Sql.Ident(t).Replace("'", "''")}', '{col.Replace("'", "''")}'), m) FROM (SELECT max({Sql.Ident(col)}) AS m FROM {Sql.Ident(t)}) x WHERE m IS NOT NULL";
            using var cmd = new NpgsqlCommand(sql, c); cmd.ExecuteNonQuery();
        }
    }
}
