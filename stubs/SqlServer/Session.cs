// Stand-in for SQL Server: no SQL Server can be had on this machine, so this program speaks TDS to
// SQL Server clients and runs their T-SQL on PostgreSQL. This file: one client connection — the
// login, the requests (SQL batch, RPC, transaction manager, attention), a small interpreter for
// T-SQL batches and procedure bodies (DECLARE/SET/IF/WHILE/EXEC/TRY...), and the statements' run on
// PostgreSQL with the results sent back as TDS result sets.
using System.Globalization;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

sealed class Scope
{
    public readonly Dictionary<string, (Value V, string Type)> Vars = new();
    public Value Ret;
}

sealed class RpcParam { public string Name, Orig; public Value Value; public bool Output; public ColKind Kind; public byte Scale; }

sealed class Session : IDisposable
{
    enum Flow { Next, Return, Break, Continue }

    readonly Catalog cat; readonly Stream net; readonly TdsReader rd; readonly TdsWriter w;
    readonly bool log;
    NpgsqlConnection pg;
    int tranCount; long tranId; static long tranSeq;
    long rowCount; SqlError lastError;
    bool inProc, nocount;
    static int spidSeq = 50; readonly int spid = Interlocked.Increment(ref spidSeq);

    public Session(Catalog cat, Stream net, bool log)
    { this.cat = cat; this.net = net; this.log = log; rd = new TdsReader(net); w = new TdsWriter(net); }

    /// <summary>A session without a client (for applying the schema file).</summary>
    public Session(Catalog cat, NpgsqlConnection pg, bool log) : this(cat, Stream.Null, log) { this.pg = pg; keep = true; }
    bool keep; // hold on to the PostgreSQL connection between requests (open transaction, temp tables)

    public void Dispose() { try { pg?.Dispose(); } catch { } try { net.Dispose(); } catch { } }

    // ----- the connection -------------------------------------------------------------------------
    public void Run()
    {
        try
        {
            if (!rd.ReadMessage(out var type, out var status, out var p)) return;
            if (type == Tds.PreLogin) { w.PreLoginResponse(); if (!rd.ReadMessage(out type, out status, out p)) return; }
            if (type != Tds.Login7 || !Login(p)) return;
            while (rd.ReadMessage(out type, out status, out p))
            {
                if ((status & 0x18) != 0) Reset((status & 0x10) == 0);
                switch (type)
                {
                    case Tds.SqlBatch: OnBatch(p); break;
                    case Tds.Rpc: OnRpc(p); break;
                    case Tds.TransMgr: OnTransMgr(p); break;
                    case Tds.Attention: w.Done(Tds.TokDone, Tds.DoneAttn, 0, 0); w.EndMessage(); break;
                    default: Error(new SqlError($"The stand-in does not handle TDS messages of type {type}.")); w.EndMessage(Tds.DoneError); break;
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"[spid {spid}] connection ended by error: {e}"); }
        finally { Dispose(); }
    }

    /// <summary>
    /// No user name or password in the Login7 packet is checked; any login succeeds once a
    /// PostgreSQL connection opens, whereas SQL Server authenticates it.
    /// </summary>
    bool Login(byte[] p)
    {
        var pl = new Payload(p);
        int size = (int)BitConverter.ToUInt32(p, 8);
        int dbOff = BitConverter.ToUInt16(p, 68), dbLen = BitConverter.ToUInt16(p, 70);
        // The requested database name is only echoed in the ENVCHANGE and the message, and the
        // session always works in the catalog's database, while SQL Server switches to the named
        // one or fails with error 4060.
        var db = dbLen > 0 ? Encoding.Unicode.GetString(p, dbOff, dbLen * 2) : cat.Database;
        if (size < 512 || size > 32767) size = 4096;
        try { OpenPg(); ReleasePg(); }
        catch (Exception e)
        {
            w.Message(true, 4060, 1, 11, $"Cannot open database \"{db}\" requested by the login: {e.Message}");
            w.EndMessage(Tds.DoneError); return false;
        }
        w.EnvChange(1, db, "master");
        w.EnvChangeBin(7, Tds.Collation, null);
        w.Message(false, 5701, 2, 0, $"Changed database context to '{db}'.");
        w.LoginAck();
        w.EnvChange(4, size.ToString(CultureInfo.InvariantCulture), "4096");
        w.EndMessage();
        w.PacketSize = size;
        return true;
    }

    /// <summary>A PostgreSQL connection is leased from Npgsql's pool for each request and given back
    /// after it, unless a transaction is open or temp tables were made (then it stays with the session).</summary>
    void OpenPg()
    {
        if (pg != null && pg.State == System.Data.ConnectionState.Open) return;
        pg?.Dispose();
        pg = new NpgsqlConnection(cat.ConnString); pg.Open(); tranCount = 0;
    }

    void ReleasePg()
    {
        if (keep || tranCount > 0 || pg == null) return;
        pg.Dispose(); pg = null;
    }

    /// <summary>RESETCONNECTION from the client's pool: roll back, forget temp tables.</summary>
    void Reset(bool rollback)
    {
        try
        {
            if (pg != null && rollback && tranCount > 0) { Pg("ROLLBACK"); tranCount = 0; }
            if (pg != null && tranCount == 0) { Pg("DISCARD TEMP"); keep = false; ReleasePg(); }
        }
        catch (Exception e) { Console.Error.WriteLine($"[spid {spid}] reset: {e.Message}"); }
        lastError = null; rowCount = 0; nocount = false;
        w.EnvChangeBin(18, null, null);
    }

    void OnBatch(byte[] p)
    {
        var pl = new Payload(p); pl.SkipAllHeaders();
        var text = Encoding.Unicode.GetString(p, pl.P, p.Length - pl.P);
        if (log) Console.WriteLine($"[spid {spid}] batch: {Short(text)}");
        Guard(() => RunText(text, new Scope()), Tds.TokDone);
        w.EndMessage();
    }

    void Guard(Action a, byte doneTok)
    {
        try { OpenPg(); a(); }
        catch (SqlError e) { Error(e); w.Done(doneTok, Tds.DoneError, 0, 0); }
        catch (Exception e) when (e is not IOException and not ObjectDisposedException)
        { Error(new SqlError(e.Message)); w.Done(doneTok, Tds.DoneError, 0, 0); }
        finally { try { ReleasePg(); } catch { pg = null; } }
    }

    void Error(SqlError e)
    {
        w.Message(true, e.Number, e.State, e.Class, e.Message);
        Console.Error.WriteLine($"[spid {spid}] error {e.Number}: {e.Message}");
    }

    static string Short(string s) { s = s.Replace('\n', ' ').Replace('\r', ' '); return s.Length > 300 ? s[..300] + "..." : s; }

    // ----- RPC ---------------------------------------------------------------------------------
    void OnRpc(byte[] p)
    {
        var pl = new Payload(p); pl.SkipAllHeaders();
        try
        {
            while (pl.More)
            {
                int nl = pl.U16(); string name = null; int id = -1;
                if (nl == 0xFFFF) id = pl.U16(); else name = pl.Ucs2(nl);
                pl.U16();
                var ps = new List<RpcParam>();
                while (pl.More)
                {
                    byte b = pl.B[pl.P];
                    if (b is 0xFF or 0xFE or 0x80) { pl.P++; break; }
                    var pname = pl.BVarChar(); byte st = pl.U8();
                    var v = pl.TypedValue(out var kind, out var scale);
                    ps.Add(new RpcParam { Name = pname.ToLowerInvariant(), Orig = pname, Value = v, Output = (st & 1) != 0, Kind = kind, Scale = scale });
                }
                if (log) Console.WriteLine($"[spid {spid}] rpc {name ?? "#" + id}: {Short(string.Join(", ", ps.Select(x => x.Name + "=" + (x.Value.Text ?? "NULL"))))}");
                Guard(() => Rpc(name, id, ps), Tds.TokDoneProc);
            }
        }
        catch (SqlError e) { Error(e); w.Done(Tds.TokDoneProc, Tds.DoneError, 0, 0); }
        w.EndMessage();
    }

    void Rpc(string name, int id, List<RpcParam> ps)
    {
        var norm = name == null ? null : NormName(name);
        Scope sc; int ret = 0;
        bool saved = inProc; inProc = true;
        try
        {
            if (id == 10 || norm == "sp_executesql")
            {
                if (ps.Count == 0) throw new SqlError("Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.", 201);
                sc = DeclScope(ps.Count > 1 ? ps[1].Value.Text : null);
                foreach (var x in ps.Skip(2)) sc.Vars[x.Name] = (sc.Vars.TryGetValue(x.Name, out var d) ? x.Value.As(d.Type) : x.Value, d.Type);
                RunText(ps[0].Value.Text ?? "", sc);
            }
            else if (norm != null)
            {
                var proc = cat.Proc(norm) ?? throw new SqlError($"Could not find stored procedure '{name}'.", 2812);
                var named = ps.Where(x => x.Name != "").ToDictionary(x => x.Name, x => x.Value);
                var positional = ps.Where(x => x.Name == "").Select(x => x.Value).ToList();
                sc = ExecProc(proc, named, positional);
                ret = sc.Ret?.Kind == Value.T.Num && int.TryParse(sc.Ret.Text, out var r) ? r : 0;
            }
            else throw new SqlError($"The stand-in does not support the system procedure with id {id}.");
        }
        finally { inProc = saved; }
        w.ReturnStatus(ret);
        for (int k = 0; k < ps.Count; k++)
        {
            if (!ps[k].Output || !sc.Vars.TryGetValue(ps[k].Name, out var v)) continue;
            // nvarchar OUTPUT parameters are returned as nvarchar(max) rather than with their
            // declared length, as SQL Server would send them.
            var col = new Column { Kind = ps[k].Kind == ColKind.BinMax ? ColKind.BinMax : ps[k].Kind is ColKind.NVar ? ColKind.NVarMax : ps[k].Kind, Scale = ps[k].Scale };
            w.ReturnValue((ushort)k, ps[k].Orig, col, ToObject(v.V, col.Kind));
        }
        w.Done(Tds.TokDoneProc, 0, 0, 0);
    }

    static object ToObject(Value v, ColKind k)
    {
        if (v.Kind == Value.T.Null) return null;
        var ci = CultureInfo.InvariantCulture;
        return k switch
        {
            ColKind.Int4 or ColKind.Int8 or ColKind.Bit => (long)decimal.Parse(v.Text, NumberStyles.Float, ci),
            ColKind.Float => double.Parse(v.Text, ci),
            ColKind.Dec => decimal.Parse(v.Text, NumberStyles.Float, ci),
            ColKind.DateTime or ColKind.DateTime2 => DateTime.Parse(v.Text, ci),
            ColKind.BinMax => Convert.FromHexString(v.Text),
            _ => v.Text,
        };
    }

    static string NormName(string n)
    {
        n = n.Replace("[", "").Replace("]", "").Trim();
        int dot = n.LastIndexOf('.');
        return (dot >= 0 ? n[(dot + 1)..] : n).ToLowerInvariant();
    }

    /// <summary>A scope with the variables of an sp_executesql parameter declaration ("@a int, @b nvarchar(10)").</summary>
    static Scope DeclScope(string decl)
    {
        var sc = new Scope();
        if (string.IsNullOrWhiteSpace(decl)) return sc;
        foreach (var part in Parser.SplitCommas(Lexer.Lex(decl)))
            if (part.Count >= 2 && part[0].Kind == K.Var) sc.Vars[part[0].Low] = (Value.Null, (part[1].Is("AS") && part.Count > 2 ? part[2] : part[1]).Low);
        return sc;
    }

    Scope ExecProc(ProcDef proc, Dictionary<string, Value> named, List<Value> positional)
    {
        var sc = new Scope();
        for (int k = 0; k < proc.Params.Count; k++)
        {
            var pp = proc.Params[k];
            Value v = named.TryGetValue(pp.Name, out var nv) ? nv
                    : k < positional.Count ? positional[k]
                    : pp.Default != null ? Eval(pp.Default, new Scope()) : Value.Null;
            sc.Vars[pp.Name] = (v.As(pp.Type), pp.Type);
        }
        bool saved = inProc, savedNc = nocount; inProc = true;
        try { Exec(cat.Body(proc), sc); }
        finally { inProc = saved; nocount = savedNc; }
        return sc;
    }

    // ----- transaction manager ---------------------------------------------------------------------
    void OnTransMgr(byte[] p)
    {
        var pl = new Payload(p); pl.SkipAllHeaders();
        int req = pl.U16();
        Guard(() =>
        {
            switch (req)
            {
                case 0: w.ColMetadata(new[] { new Column { Name = "", Kind = ColKind.BinMax } }); break; // TM_GET_DTC_ADDRESS: no rows
                case 5:
                    Begin(); tranId = Interlocked.Increment(ref tranSeq);
                    w.EnvChangeBin(8, BitConverter.GetBytes(tranId), null);
                    break;
                case 7: case 8:
                    {
                        string name = pl.More ? pl.Ucs2(pl.U8() / 2) : ""; // the client sends the length in bytes
                        if (req == 8 && name != "") { Pg($"ROLLBACK TO SAVEPOINT {Sql.Ident(name)}"); break; }
                        if (tranCount > 0) { Pg(req == 7 ? "COMMIT" : "ROLLBACK"); tranCount = 0; }
                        w.EnvChangeBin(req == 7 ? (byte)9 : (byte)10, null, BitConverter.GetBytes(tranId));
                        byte flags = pl.More ? pl.U8() : (byte)0;
                        if ((flags & 1) != 0) { Begin(); tranId = Interlocked.Increment(ref tranSeq); w.EnvChangeBin(8, BitConverter.GetBytes(tranId), null); }
                        break;
                    }
                case 9: { string name = pl.Ucs2(pl.U8() / 2); if (tranCount > 0) Pg($"SAVEPOINT {Sql.Ident(name)}"); break; }
                default: throw new SqlError($"The stand-in does not handle transaction manager request {req}.");
            }
            w.Done(Tds.TokDone, 0, 0, 0);
        }, Tds.TokDone);
        w.EndMessage();
    }

    void Begin() { if (tranCount == 0) Pg("BEGIN"); tranCount++; }

    void Pg(string sql) { using var c = new NpgsqlCommand(sql, pg); c.ExecuteNonQuery(); }

    // ----- the interpreter -------------------------------------------------------------------------
    public void RunText(string text, Scope sc)
    {
        var b = Parser.Parse(text);
        // a batch that begins with a procedure's name runs that procedure, as if EXEC came first
        if (b.Body.Count > 0 && b.Body[0] is SqlS q && q.N.Count > 0 && q.N[0].Kind is K.Word or K.QId)
        {
            var e = Parser.ParseExec(q.N.Prepend(Node.W("EXEC")).ToList());
            if (cat.Proc(NormName(e.Proc)) != null) b.Body[0] = e;
        }
        Exec(b, sc);
    }

    Flow Exec(Stmt s, Scope sc)
    {
        switch (s)
        {
            case SqlS q: ExecSql(q.N, sc); break;
            case BlockS b:
                foreach (var x in b.Body) { var f = Exec(x, sc); if (f != Flow.Next) return f; }
                break;
            case IfS i:
                if (Cond(i.Cond, sc)) return Exec(i.Then, sc);
                if (i.Else != null) return Exec(i.Else, sc);
                break;
            case WhileS wl:
                // Once the count passes a million, the loop stops with an error; SQL Server sets
                // no such limit on WHILE loops.
                for (int guard = 0; Cond(wl.Cond, sc); guard++)
                {
                    if (guard > 1_000_000) throw new SqlError("WHILE loop ran too long in the stand-in.");
                    var f = Exec(wl.Body, sc);
                    if (f == Flow.Break) break;
                    if (f == Flow.Return) return f;
                }
                break;
            case DeclareS d:
                foreach (var (name, type, init) in d.Vars) sc.Vars[name] = ((init == null ? Value.Null : Eval(init, sc)).As(type), type);
                break;
            case SetS st:
                {
                    if (!sc.Vars.TryGetValue(st.Var, out var cur)) throw new SqlError($"Must declare the scalar variable \"{st.Var}\".", 137, 15, 2);
                    var expr = st.Op == "=" ? st.Expr
                        : new List<Node> { new(K.Var, st.Var), new(K.Op, st.Op[..1]), Node.G(st.Expr) };
                    sc.Vars[st.Var] = (Eval(expr, sc).As(cur.Type), cur.Type);
                    break;
                }
            case ExecS e: ExecStmt(e, sc); break;
            case TranS t:
                switch (t.Kind)
                {
                    case "BEGIN": Begin(); break;
                    case "COMMIT":
                        if (tranCount == 0) throw new SqlError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
                        if (--tranCount == 0) Pg("COMMIT");
                        break;
                    case "ROLLBACK":
                        if (tranCount == 0) throw new SqlError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
                        if (t.Name != null && savepoints.Contains(t.Name.ToLowerInvariant())) Pg($"ROLLBACK TO SAVEPOINT {Sql.Ident(t.Name)}");
                        else { Pg("ROLLBACK"); tranCount = 0; }
                        break;
                    // Outside a transaction, SAVE TRANSACTION is silently skipped here, while SQL
                    // Server raises error 628.
                    case "SAVE": if (tranCount > 0 && t.Name != null) { Pg($"SAVEPOINT {Sql.Ident(t.Name)}"); savepoints.Add(t.Name.ToLowerInvariant()); } break;
                }
                break;
            case TryS t:
                try { var f = Exec(t.Try, sc); if (f != Flow.Next) return f; }
                catch (SqlError e) { lastError = e; return Exec(t.Catch, sc); }
                break;
            case ReturnS r:
                if (r.Expr.Count > 0) sc.Ret = Eval(r.Expr, sc);
                return Flow.Return;
            case RaiseS r: Raise(r, sc); break;
            case CreateProcS c:
                {
                    var proc = Parser.ParseProc(c.Text);
                    Parser.Parse(proc.Body); // report syntax errors now
                    cat.SaveProc(pg, proc);
                    break;
                }
            case FlowS f: return f.Kind == "BREAK" ? Flow.Break : Flow.Continue;
        }
        return Flow.Next;
    }
    readonly HashSet<string> savepoints = new();

    void Raise(RaiseS r, Scope sc)
    {
        var args = Parser.SplitCommas(r.Args).Select(a => Eval(a, sc)).ToList();
        if (r.Throw)
        {
            // lastError outlives its CATCH block and is cleared only by a connection reset, so a
            // bare THROW outside CATCH rethrows an old error here, whereas SQL Server raises error
            // 10704.
            if (args.Count == 0) throw lastError ?? new SqlError("THROW without parameters must be in a CATCH block.", 10704);
            // The third argument of THROW, its state, is ignored and 1 is sent; SQL Server reports
            // the given state.
            throw new SqlError(args.Count > 1 ? args[1].Text : "", args.Count > 0 && int.TryParse(args[0].Text, out var num) ? num : 50000, 16, 1);
        }
        var msg = args.Count > 0 ? args[0].Text ?? "" : "";
        int sev = args.Count > 1 && int.TryParse(args[1].Text, out var sv) ? sv : 16;
        int ai = 3;
        // Each % placeholder is replaced by the argument's text as it stands, so width, precision
        // and flags have no effect, unlike in SQL Server. Substitution starts at the fourth
        // argument, and the third (state) is unused: the error always carries state 1.
        msg = System.Text.RegularExpressions.Regex.Replace(msg, @"%[-+ 0#]*\d*(?:\.\d+)?[disuxXo]", m => ai < args.Count ? args[ai++].Text ?? "(null)" : m.Value);
        if (sev <= 10) { w.Message(false, 50000, 1, (byte)sev, msg); return; }
        throw new SqlError(msg, 50000, (byte)Math.Min(sev, 25), 1);
    }

    void ExecStmt(ExecS e, Scope sc)
    {
        if (e.Dynamic != null) { RunText(Eval(e.Dynamic, sc).Text ?? "", new Scope()); return; }
        var norm = NormName(e.Proc);
        if (norm == "sp_executesql")
        {
            var vals = e.Args.Select(a => (a.Name, V: Eval(a.Val, sc))).ToList();
            // EXEC sp_executesql without arguments returns silently here, while SQL Server raises
            // error 201 for the missing @stmt.
            if (vals.Count == 0) return;
            var inner = DeclScope(vals.Count > 1 ? vals[1].V.Text : null);
            foreach (var (n, v) in vals.Skip(2)) if (n != null) inner.Vars[n] = (inner.Vars.TryGetValue(n, out var d) ? v.As(d.Type) : v, d.Type);
            bool saved = inProc; inProc = true;
            try { RunText(vals[0].V.Text ?? "", inner); } finally { inProc = saved; }
            return;
        }
        var proc = cat.Proc(norm);
        if (proc == null)
        {
            // Unknown procedures whose normalized name starts with sp_, or whose written name
            // starts with sys, are skipped without error; SQL Server runs its system procedures
            // and raises 2812 for names it lacks.
            if (norm.StartsWith("sp_") || e.Proc.StartsWith("sys", StringComparison.OrdinalIgnoreCase)) { if (log) Console.WriteLine($"[spid {spid}] ignored system procedure {e.Proc}"); return; }
            throw new SqlError($"Could not find stored procedure '{e.Proc}'.", 2812);
        }
        var named = new Dictionary<string, Value>(); var positional = new List<Value>();
        foreach (var (n, v) in e.Args) { var val = v.Count == 1 && v[0].Is("DEFAULT") ? null : Eval(v, sc); if (n != null) { if (val != null) named[n] = val; } else positional.Add(val ?? Value.Null); }
        var res = ExecProc(proc, named, positional);
        foreach (var (n, v) in e.Args) // OUTPUT arguments: copy back
            if (v.Count == 1 && v[0].Kind == K.Var && sc.Vars.ContainsKey(v[0].Low))
            {
                var pp = n != null ? proc.Params.FirstOrDefault(x => x.Name == n) : proc.Params.ElementAtOrDefault(e.Args.FindIndex(x => x.Val == v));
                if (pp != null && pp.Output) sc.Vars[v[0].Low] = (res.Vars[pp.Name].V, sc.Vars[v[0].Low].Type);
            }
        if (e.RetVar != null && sc.Vars.ContainsKey(e.RetVar)) sc.Vars[e.RetVar] = (res.Ret ?? Value.Of(Value.T.Num, "0"), sc.Vars[e.RetVar].Type);
    }

    /// <summary>Evaluates a T-SQL expression to a value (literals directly, else via PostgreSQL).</summary>
    Value Eval(List<Node> expr, Scope sc)
    {
        if (expr.Count == 1)
        {
            var n = expr[0];
            if (n.Kind == K.Str) return Value.Of(Value.T.Str, n.Text);
            if (n.Kind == K.Num && !n.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return Value.Of(Value.T.Num, n.Text);
            if (n.Is("NULL")) return Value.Null;
            if (n.Kind == K.Var && !n.Text.StartsWith("@@"))
                return sc.Vars.TryGetValue(n.Low, out var v) ? v.V : throw new SqlError($"Must declare the scalar variable \"{n.Text}\".", 137, 15, 2);
        }
        if (expr.Count == 2 && expr[0].IsOp("-") && expr[1].Kind == K.Num) return Value.Of(Value.T.Num, "-" + expr[1].Text);
        return Value.FromObject(Scalar("SELECT " + Sql.Emit(Sql.Level(Subst(expr, sc)))));
    }

    bool Cond(List<Node> cond, Scope sc)
    {
        var sql = "SELECT CASE WHEN " + Sql.Emit(Sql.Level(Subst(cond, sc))) + " THEN 1 ELSE 0 END";
        return Convert.ToInt32(Scalar(sql)) == 1;
    }

    object Scalar(string sql)
    {
        object res = null;
        Run(sql, r => { if (r.FieldCount > 0 && r.Read()) res = r.IsDBNull(0) ? null : ReadValue(r, 0); while (r.Read()) { } });
        return res;
    }

    /// <summary>Replaces variables by literals and @@globals / ERROR_xxx() by their values.</summary>
    List<Node> Subst(List<Node> ns, Scope sc)
    {
        var o = new List<Node>(ns.Count);
        for (int i = 0; i < ns.Count; i++)
        {
            var n = ns[i]; Node prev = i > 0 ? ns[i - 1] : null, next = i + 1 < ns.Count ? ns[i + 1] : null;
            if (n.Kind == K.Group) { o.Add(new Node(K.Group, "", n.Sp) { Kids = Subst(n.Kids, sc), Pos = n.Pos, End = n.End }); continue; }
            Node r = null;
            if (n.Kind == K.Var)
            {
                var low = n.Low;
                if (low.StartsWith("@@")) r = Global(low);
                else if (sc.Vars.TryGetValue(low, out var v))
                {
                    bool arith = Arith(prev) || Arith(next) || (prev != null && prev.IsAny("SELECT", "DISTINCT") && (next == null || next.Kind == K.Comma || next.IsAny("AS", "FROM")));
                    r = v.V.ToNode(arith);
                }
                else throw new SqlError($"Must declare the scalar variable \"{n.Text}\".", 137, 15, 2);
            }
            else if (n.Kind == K.Word && next?.Kind == K.Group && next.Kids.Count == 0 && n.Low.StartsWith("error_"))
            {
                // ERROR_LINE() is always 1 here, while SQL Server gives the line where the error
                // arose. Any other error_ function, such as ERROR_PROCEDURE(), becomes NULL.
                r = n.Low switch
                {
                    "error_message" => lastError == null ? Node.R("NULL") : Node.S(lastError.Message),
                    "error_number" => Node.R(lastError == null ? "NULL" : lastError.Number.ToString()),
                    "error_severity" => Node.R(lastError == null ? "NULL" : lastError.Class.ToString()),
                    "error_state" => Node.R(lastError == null ? "NULL" : lastError.State.ToString()),
                    "error_line" => Node.R(lastError == null ? "NULL" : "1"),
                    _ => Node.R("NULL"),
                };
                i++;
            }
            if (r == null) { o.Add(n); continue; }
            var c = new Node(r.Kind, r.Text, n.Sp) { Pos = n.Pos, End = n.End };
            o.Add(c);
        }
        return o;
    }

    static bool Arith(Node n) => n != null && n.Kind == K.Op && n.Text is "+" or "-" or "*" or "/" or "%";

    Node Global(string name) => name switch
    {
        "@@rowcount" => Node.R(rowCount.ToString(CultureInfo.InvariantCulture)),
        "@@identity" => Node.R("scope_identity()"),
        "@@error" => Node.R("0"),
        "@@trancount" => Node.R(tranCount.ToString(CultureInfo.InvariantCulture)),
        "@@version" => Node.S("Microsoft SQL Server 2019 - stand-in on PostgreSQL"),
        "@@spid" => Node.R(spid.ToString(CultureInfo.InvariantCulture)),
        "@@servername" => Node.S("localhost"),
        "@@fetch_status" => Node.R("-1"),
        "@@datefirst" => Node.R("7"),
        "@@language" => Node.S("us_english"),
        _ => throw new SqlError($"The stand-in does not know {name}."),
    };

    // ----- statements on PostgreSQL ---------------------------------------------------------------
    void ExecSql(List<Node> nodes, Scope sc)
    {
        if (nodes.Count == 0) return;
        if (nodes.Count >= 3 && nodes[0].Is("DROP") && nodes[1].IsAny("PROC", "PROCEDURE"))
        {
            foreach (var part in Parser.SplitCommas(nodes, nodes[2].Is("IF") ? 4 : 2))
                if (!cat.DropProc(pg, NormName(Sql.Emit(part).Replace("\"", ""))) && !nodes[2].Is("IF"))
                    throw new SqlError($"Cannot drop the procedure '{Sql.Emit(part)}', because it does not exist or you do not have permission.", 3701, 11);
            return;
        }
        // SELECT @a = x, @b = y FROM ... assigns the variables from the last row
        if (nodes[0].Is("SELECT"))
        {
            var items = Sql.SelectItems(nodes, 0, out _);
            if (items.Count > 0 && items.All(it => it.B - it.A >= 3 && nodes[it.A].Kind == K.Var && nodes[it.A + 1].Kind == K.Op && nodes[it.A + 1].Text.EndsWith('=')))
            {
                var vars = items.Select(it => (Name: nodes[it.A].Low, Op: nodes[it.A + 1].Text)).ToList();
                foreach (var v in vars) if (!sc.Vars.ContainsKey(v.Name)) throw new SqlError($"Must declare the scalar variable \"{v.Name}\".", 137, 15, 2);
                var q = new List<Node>(nodes);
                for (int k = items.Count - 1; k >= 0; k--)
                {
                    var (a, b) = items[k];
                    var expr = q.GetRange(a + 2, b - a - 2);
                    if (vars[k].Op != "=") expr = new List<Node> { q[a], new Node(K.Op, vars[k].Op[..1]), Node.G(expr) };
                    q.RemoveRange(a, b - a); q.InsertRange(a, expr);
                }
                object[] last = null; long n = 0;
                Run(Sql.Emit(Sql.Level(Subst(q, sc))), r =>
                {
                    while (r.Read()) { n++; last = new object[r.FieldCount]; for (int k = 0; k < r.FieldCount; k++) last[k] = r.IsDBNull(k) ? null : ReadValue(r, k); }
                });
                if (last != null) for (int k = 0; k < vars.Count; k++) sc.Vars[vars[k].Name] = (Value.FromObject(last[k]).As(sc.Vars[vars[k].Name].Type), sc.Vars[vars[k].Name].Type);
                rowCount = n;
                return;
            }
        }
        var sub = Subst(nodes, sc);
        var tr = Sql.Translate(sub);
        foreach (var sql in tr.Sql)
        {
            if (log) Console.WriteLine($"[spid {spid}]   pg: {Short(sql)}");
            if (sql.StartsWith("CREATE TEMP ") || sql.Contains(" INTO TEMP ")) keep = true;
            Run(sql, r => Results(r, tr));
        }
        if (tr.Ddl) cat.Invalidate();
        if (tr.NewTable.Table != null) cat.AddTable(pg, tr.NewTable.Table, tr.NewTable.Cols);
        if (tr.ResyncIdentity != null) Catalog.ResyncIdentities(pg, tr.ResyncIdentity);
        if (sub.Count >= 3 && sub[0].Is("SET") && sub[1].Is("NOCOUNT")) nocount = sub[2].Is("ON");
    }

    /// <summary>Runs one PostgreSQL statement. Inside a transaction it is wrapped in a savepoint, so a
    /// failing statement is undone alone and the transaction stays usable (as in SQL Server).</summary>
    void Run(string sql, Action<NpgsqlDataReader> onResult)
    {
        bool sp = tranCount > 0;
        if (sp) Pg("SAVEPOINT __stmt");
        try
        {
            using var cmd = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 };
            using (var watch = WatchAttention(cmd))
            using (var r = cmd.ExecuteReader()) onResult(r);
            if (sp) Pg("RELEASE SAVEPOINT __stmt");
        }
        catch (PostgresException e)
        {
            if (sp) { try { Pg("ROLLBACK TO SAVEPOINT __stmt"); Pg("RELEASE SAVEPOINT __stmt"); } catch { } }
            throw new SqlError($"{e.MessageText}{(e.Detail != null ? " (" + e.Detail + ")" : "")} [PostgreSQL {e.SqlState}; statement: {Short(sql)}]", ErrorNumber(e.SqlState));
        }
    }

    /// <summary>While a statement runs, an ATTENTION packet from the client (a timeout or Cancel)
    /// cancels it on PostgreSQL; the attention itself is answered when it is read next.</summary>
    IDisposable WatchAttention(NpgsqlCommand cmd)
    {
        if (net is not System.Net.Sockets.NetworkStream ns) return null;
        var sock = ns.Socket; var peek = new byte[1];
        return new Timer(_ =>
        {
            try
            {
                if (!sock.Poll(0, System.Net.Sockets.SelectMode.SelectRead)) return;
                // readable with nothing to read: the client is gone; else cancel on an ATTENTION packet
                if (sock.Available == 0 || (sock.Receive(peek, 0, 1, System.Net.Sockets.SocketFlags.Peek) == 1 && peek[0] == Tds.Attention)) cmd.Cancel();
            }
            catch { }
        }, null, 200, 200);
    }

    /// <summary>
    /// SQLSTATEs missing from this table are all reported as 50000, the number SQL Server uses for
    /// user-defined messages, rather than as a matching SQL Server error number.
    /// </summary>
    static int ErrorNumber(string state) => state switch
    {
        "23505" => 2627, "23503" => 547, "23502" => 515, "23514" => 547, "22001" => 8152, "22012" => 8134, "42P01" => 208,
        "42703" => 207, "42601" => 102, "40P01" => 1205, "22P02" => 245, "22007" or "22008" => 241, "42883" => 4121, "57014" => 3617,
        _ => 50000,
    };

    /// <summary>Sends a statement's results: its rows as a TDS result set, or its DONE with a row count.</summary>
    void Results(NpgsqlDataReader r, Translated tr)
    {
        byte tok = inProc ? Tds.TokDoneInProc : Tds.TokDone;
        ushort cmd = tr.Kind switch { "INSERT" => Tds.CmdInsert, "UPDATE" => Tds.CmdUpdate, "DELETE" => Tds.CmdDelete, _ => Tds.CmdSelect };
        do
        {
            if (r.FieldCount == 0)
            {
                rowCount = Math.Max(0, r.RecordsAffected);
                if (tr.Kind is "INSERT" or "UPDATE" or "DELETE" || (tr.Kind == "OTHER" && r.RecordsAffected >= 0 && tr.Ddl)) w.Done(tok, nocount ? (ushort)0 : Tds.DoneCount, cmd, rowCount);
                continue;
            }
            int n = r.FieldCount;
            var schema = r.GetColumnSchema();
            var rows = new List<object[]>();
            while (r.Read()) { var row = new object[n]; for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : ReadValue(r, i); rows.Add(row); }
            var cols = new Column[n];
            for (int i = 0; i < n; i++)
            {
                var sc = schema[i]; var pgName = r.GetName(i);
                (string Spelling, string Type)? info = sc.TableOID > 0 && sc.ColumnAttributeNumber is > 0 ? cat.Column(sc.TableOID, sc.ColumnAttributeNumber.Value) : null;
                string name;
                if (tr.Columns != null && tr.Columns.Count == n) name = tr.Columns[i];
                else if (info != null && info.Value.Spelling.ToLowerInvariant() == pgName) name = info.Value.Spelling;
                else if (tr.Aliases.TryGetValue(pgName, out var a)) name = a;
                else if (cat.Spell(pgName) is { } sp) name = sp;
                else if (tr.Idents.TryGetValue(pgName, out var id)) name = id;
                else name = pgName == "?column?" ? "" : pgName;
                cols[i] = new Column { Name = name, Kind = KindOf(r.GetFieldType(i), rows, i, sc.TableOID > 0, info?.Type, out var scale), Scale = scale };
            }
            w.ColMetadata(cols);
            foreach (var row in rows) w.Row(cols, row);
            rowCount = rows.Count;
            w.Done(tok, nocount ? (ushort)0 : Tds.DoneCount, cmd, rows.Count);
        } while (r.NextResult());
    }

    /// <summary>
    /// Column types are inferred from the PostgreSQL type and the fetched values. A computed bigint
    /// whose values all fit in 32 bits goes out as int; a datetime column holding a date before
    /// 1753 becomes datetime2; decimal scale is the largest scale among the values; strings over
    /// 4000 characters make the column nvarchar(max). SQL Server sends each column's declared type
    /// whatever the rows hold.
    /// </summary>
    static ColKind KindOf(Type t, List<object[]> rows, int i, bool tableColumn, string sqlType, out byte scale)
    {
        scale = 0;
        var vals = rows.Select(x => x[i]).Where(v => v != null);
        if (t == typeof(short) || t == typeof(int) || t == typeof(byte)) return sqlType == "bit" ? ColKind.Bit : ColKind.Int4;
        if (t == typeof(long)) return !tableColumn && vals.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue) ? ColKind.Int4 : ColKind.Int8;
        if (t == typeof(bool)) return ColKind.Bit;
        if (t == typeof(double) || t == typeof(float)) return ColKind.Float;
        if (t == typeof(decimal))
        {
            if (vals.Any(v => v is not decimal)) return ColKind.Float;
            scale = (byte)Math.Min(28, vals.Select(v => (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max());
            return ColKind.Dec;
        }
        if (t == typeof(DateTime) || t == typeof(DateOnly)) return sqlType == "datetime2" ? ColKind.DateTime2 : vals.All(v => v is DateTime d && d.Year >= 1753) ? ColKind.DateTime : ColKind.DateTime2;
        if (t == typeof(byte[])) return ColKind.BinMax;
        for (int k = 0; k < rows.Count; k++) if (rows[k][i] is not null and not string) rows[k][i] = Convert.ToString(rows[k][i], CultureInfo.InvariantCulture);
        return vals.Any(v => ((string)v).Length > 4000) ? ColKind.NVarMax : ColKind.NVar;
    }

    static object ReadValue(NpgsqlDataReader r, int i)
    {
        var t = r.GetFieldType(i);
        if (t == typeof(decimal)) { try { return r.GetDecimal(i); } catch (Exception) { return r.GetDouble(i); } }
        if (t == typeof(DateTime))
        {
            try { var d = r.GetDateTime(i); return r.GetDataTypeName(i).StartsWith("timestamp with time zone") ? d.ToLocalTime() : d; }
            catch (Exception) { return r.GetFieldValue<string>(i); }
        }
        object v;
        try { v = r.GetValue(i); } catch (Exception) { return r.GetFieldValue<string>(i); }
        // uuid values go out as text, not as uniqueidentifier, and time values as HH:mm:ss strings
        // rather than SQL Server's time type.
        return v switch
        {
            string or int or short or long or double or float or bool or byte[] or decimal => v,
            Guid g => g.ToString(),
            TimeOnly to => to.ToString(to.Ticks % TimeSpan.TicksPerSecond == 0 ? "HH:mm:ss" : "HH:mm:ss.fffffff", CultureInfo.InvariantCulture),
            DateOnly d => d.ToDateTime(TimeOnly.MinValue),
            Array a => "{" + string.Join(",", a.Cast<object>()) + "}",
            _ => Convert.ToString(v, CultureInfo.InvariantCulture),
        };
    }
}
