// Stand-in for SQL Server: no SQL Server can be had on this machine, so this program speaks TDS to
// SQL Server clients and runs their T-SQL on PostgreSQL. This file: the T-SQL tokenizer, the parser
// of batches into statements (for the small interpreter in Session.cs) and the T-SQL -> PostgreSQL
// translation of single statements.
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Turns T-SQL text into PostgreSQL statements in three stages. Lexer.Lex cuts the text into tokens
/// and nests each parenthesised span into a Group node. Parser splits a batch or procedure body
/// into Stmt objects for control flow, DECLARE, SET, EXEC and transactions, and leaves every other
/// statement as a plain node list. Sql.Translate rewrites one such list into zero or more
/// PostgreSQL strings, plus facts about it: its kind, its result column spellings and a new table's
/// columns. Sql.Level does the rewriting for one nesting level and calls itself on each group, so
/// rewrites also apply inside subqueries. Variables must be replaced by literals through
/// Value.ToNode before emitting, because Emit throws on any variable still present.
/// </summary>
enum K { Word, QId, Str, Num, Var, Op, Group, Comma, Semi, Dot, Raw }

/// <summary>A token, or a parenthesised group of tokens (Kids) — T-SQL as a shallow tree.</summary>
sealed class Node
{
    public K Kind; public string Text; public bool Sp = true; public int Pos = -1, End = -1;
    public List<Node> Kids;
    public Node(K k, string t, bool sp = true) { Kind = k; Text = t; Sp = sp; }
    public static Node W(string t) => new(K.Word, t);
    public static Node R(string t) => new(K.Raw, t);
    public static Node S(string t) => new(K.Str, t);
    public static Node G(List<Node> kids, bool sp = true) => new(K.Group, "", sp) { Kids = kids };
    public static Node Comma() => new(K.Comma, ",", false);
    public bool Is(string w) => Kind == K.Word && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
    public bool IsAny(params string[] ws) => Kind == K.Word && ws.Any(Is);
    public bool IsOp(string o) => Kind == K.Op && Text == o;
    public bool IsIdent => Kind == K.QId || (Kind == K.Word && !Sql.Keywords.Contains(Text.ToLowerInvariant()));
    public string Up => Text.ToUpperInvariant();
    public string Low => Text.ToLowerInvariant();
    public override string ToString() => Sql.Emit(new List<Node> { this });
}

/// <summary>A value bound to a T-SQL variable or parameter, inlined into the SQL as a literal.</summary>
sealed class Value
{
    public enum T { Null, Str, Num, Date, Bin, Bool }
    public T Kind; public string Text;
    public static readonly Value Null = new() { Kind = T.Null };
    public static Value Of(T k, string s) => s == null ? Null : new Value { Kind = k, Text = s };
    public static Value FromObject(object o) => o switch
    {
        null or DBNull => Null,
        string s => Of(T.Str, s),
        bool b => Of(T.Bool, b ? "1" : "0"),
        DateTime d => Of(T.Date, d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture)),
        byte[] b => Of(T.Bin, Convert.ToHexString(b)),
        decimal or int or long or short or byte or double or float => Of(T.Num, Convert.ToString(o, CultureInfo.InvariantCulture)),
        _ => Of(T.Str, Convert.ToString(o, CultureInfo.InvariantCulture)),
    };
    /// <summary>Coerces a value to the kind a T-SQL declared type implies.</summary>
    public Value As(string sqlType)
    {
        if (Kind == T.Null || sqlType == null) return this;
        var t = sqlType.ToLowerInvariant();
        if (Sql.NumericTypes.Contains(t) && decimal.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return Of(T.Num, Text);
        if (t is "bit") return Of(T.Bool, Text is "0" or "false" or "False" ? "0" : "1");
        // DECLARE and procedure parameters keep only the first word of the type, so a string keeps
        // its full text here. SQL Server cuts a value assigned to a varchar(n) variable down to n
        // characters.
        if (t.Contains("char") || t.Contains("text") || t == "sysname") return Of(T.Str, Text);
        if (t.Contains("date") || t == "time") return Of(T.Date, Text);
        return this;
    }
    /// <summary>The literal: quoted and untyped, so PostgreSQL takes it as the type its place wants (as T-SQL
    /// converts implicitly); bare numbers only next to arithmetic operators or alone in a select list.</summary>
    public Node ToNode(bool arith)
    {
        switch (Kind)
        {
            case T.Null: return Node.R("NULL");
            case T.Num: return arith ? Node.R(Text.StartsWith('-') ? "(" + Text + ")" : Text) : Node.S(Text);
            case T.Bool: return arith ? Node.R(Text) : Node.S(Text);
            case T.Date: return arith ? Node.R("CAST('" + Text + "' AS timestamp)") : Node.S(Text);
            case T.Bin: return Node.R("'\\x" + Text + "'::bytea");
            default: return Node.S(Text);
        }
    }
}

sealed class SqlError : Exception
{
    public int Number; public byte Class, State;
    public SqlError(string msg, int number = 50000, byte cls = 16, byte state = 1) : base(msg) { Number = number; Class = cls; State = state; }
}

static class Lexer
{
    static bool IdChar(char c) => char.IsLetterOrDigit(c) || c is '_' or '#' or '$' or '@';
    static readonly string[] Ops2 = { "<>", "!=", ">=", "<=", "!<", "!>", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "::", "||" };

    public static List<Node> Lex(string s)
    {
        var flat = new List<Node>(); int i = 0; bool sp = false;
        while (i < s.Length)
        {
            char c = s[i], d = i + 1 < s.Length ? s[i + 1] : '\0';
            if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
            if (c == '-' && d == '-') { while (i < s.Length && s[i] != '\n') i++; sp = true; continue; }
            if (c == '/' && d == '*')
            {
                int depth = 0;
                do
                {
                    if (i + 1 < s.Length && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                    else if (i + 1 < s.Length && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
                    else i++;
                } while (depth > 0 && i < s.Length);
                sp = true; continue;
            }
            int st = i; Node n;
            if ((c == 'N' || c == 'n') && d == '\'') { i++; n = new(K.Str, Quoted(s, ref i, '\'')); }
            else if (c == '\'') n = new(K.Str, Quoted(s, ref i, '\''));
            else if (c == '[') n = new(K.QId, Quoted(s, ref i, ']'));
            else if (c == '"') n = new(K.QId, Quoted(s, ref i, '"'));
            else if (c == '@') { i++; while (i < s.Length && IdChar(s[i])) i++; n = new(K.Var, s[st..i]); }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
            {
                if (c == '0' && (d == 'x' || d == 'X')) { i += 2; while (i < s.Length && Uri.IsHexDigit(s[i])) i++; }
                else
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length &&
                        (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < s.Length && char.IsDigit(s[i + 2]))))
                    { i += 2; while (i < s.Length && char.IsDigit(s[i])) i++; }
                }
                n = new(K.Num, s[st..i]);
            }
            else if (char.IsLetter(c) || c == '_' || c == '#') { while (i < s.Length && IdChar(s[i]) && s[i] != '@') i++; n = new(K.Word, s[st..i]); }
            else if (c == ',') { i++; n = new(K.Comma, ","); }
            else if (c == ';') { i++; n = new(K.Semi, ";"); }
            else if (c == '.') { i++; n = new(K.Dot, "."); }
            else if (c is '(' or ')') { i++; n = new(K.Op, c.ToString()); }
            else
            {
                var two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                if (Ops2.Contains(two)) { i += 2; n = new(K.Op, two); } else { i++; n = new(K.Op, c.ToString()); }
            }
            n.Sp = sp; n.Pos = st; n.End = i; sp = false; flat.Add(n);
        }
        int k = 0;
        var res = Nest(flat, ref k, s);
        if (k < flat.Count) throw new SqlError("Incorrect syntax near ')'.", 102);
        return res;
    }

    static string Quoted(string s, ref int i, char close)
    {
        var sb = new StringBuilder(); i++;
        while (true)
        {
            if (i >= s.Length) throw new SqlError(close == '\'' ? "Unclosed quotation mark after the character string '" + sb + "'." : "Unclosed identifier quote.", 105);
            if (s[i] == close) { if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; return sb.ToString(); }
            sb.Append(s[i++]);
        }
    }

    static List<Node> Nest(List<Node> flat, ref int k, string src)
    {
        var res = new List<Node>();
        while (k < flat.Count)
        {
            var n = flat[k];
            if (n.IsOp(")")) return res;
            k++;
            if (n.IsOp("("))
            {
                var g = Node.G(Nest(flat, ref k, src), n.Sp); g.Pos = n.Pos;
                if (k >= flat.Count) throw new SqlError("Incorrect syntax near '('.", 102);
                g.End = flat[k].End; k++;
                res.Add(g);
            }
            else res.Add(n);
        }
        return res;
    }
}

// ---------------------------------------------------------------------------------------------
// Statements of a batch or procedure body, for the interpreter in Session.cs.
abstract class Stmt { }
sealed class SqlS : Stmt { public List<Node> N; }
sealed class BlockS : Stmt { public List<Stmt> Body = new(); }
sealed class IfS : Stmt { public List<Node> Cond; public Stmt Then, Else; }
sealed class WhileS : Stmt { public List<Node> Cond; public Stmt Body; }
sealed class DeclareS : Stmt { public List<(string Name, string Type, List<Node> Init)> Vars = new(); }
sealed class SetS : Stmt { public string Var, Op; public List<Node> Expr; }
sealed class ExecS : Stmt { public string Proc, RetVar; public List<(string Name, List<Node> Val)> Args = new(); public List<Node> Dynamic; }
sealed class TranS : Stmt { public string Kind, Name; }
sealed class TryS : Stmt { public BlockS Try = new(), Catch = new(); }
sealed class ReturnS : Stmt { public List<Node> Expr; }
sealed class RaiseS : Stmt { public List<Node> Args; public bool Throw; }
sealed class CreateProcS : Stmt { public string Text; }
sealed class FlowS : Stmt { public string Kind; }
sealed class NoopS : Stmt { }

sealed class ProcParam { public string Name, Type; public List<Node> Default; public bool Output; }
sealed class ProcDef { public string Name, Text, Body; public List<ProcParam> Params = new(); }

static class Parser
{
    public static BlockS Parse(string text)
    {
        var n = Lexer.Lex(text); int i = 0; var b = new BlockS();
        while (true) { var s = One(n, ref i, text); if (s == null) break; b.Body.Add(s); }
        if (i < n.Count) throw new SqlError($"Incorrect syntax near '{n[i]}'.", 102);
        return b;
    }

    static Stmt One(List<Node> n, ref int i, string text)
    {
        while (i < n.Count && n[i].Kind == K.Semi) i++;
        if (i >= n.Count) return null;
        var f = n[i];
        Node At(int k) => k < n.Count ? n[k] : new Node(K.Semi, ";");
        if (f.Kind == K.Word)
            switch (f.Up)
            {
                case "END": case "ELSE": return null;
                // GO counts as an empty statement here. SQL Server itself rejects GO, which only
                // client tools treat as a batch separator.
                case "GO": i++; return new NoopS();
                case "BEGIN":
                    if (At(i + 1).IsAny("TRAN", "TRANSACTION", "DISTRIBUTED"))
                    {
                        i += At(i + 1).Is("DISTRIBUTED") ? 3 : 2;
                        string name = null;
                        if (i < n.Count && (n[i].Kind == K.Var || (n[i].IsIdent && !StartsStmt(n, i, null)))) name = n[i++].Text;
                        return new TranS { Kind = "BEGIN", Name = name };
                    }
                    if (At(i + 1).Is("TRY"))
                    {
                        i += 2; var t = new TryS(); Until(n, ref i, text, t.Try.Body); Expect(n, ref i, "END", "TRY");
                        Expect(n, ref i, "BEGIN", "CATCH"); Until(n, ref i, text, t.Catch.Body); Expect(n, ref i, "END", "CATCH");
                        return t;
                    }
                    { i++; var b = new BlockS(); Until(n, ref i, text, b.Body); Expect(n, ref i, "END", null); return b; }
                case "IF":
                    {
                        i++; var cond = Collect(n, ref i, condition: true);
                        var s = new IfS { Cond = cond, Then = One(n, ref i, text) ?? new NoopS() };
                        while (i < n.Count && n[i].Kind == K.Semi) i++;
                        if (At(i).Is("ELSE")) { i++; s.Else = One(n, ref i, text) ?? new NoopS(); }
                        return s;
                    }
                case "WHILE":
                    { i++; var cond = Collect(n, ref i, condition: true); return new WhileS { Cond = cond, Body = One(n, ref i, text) ?? new NoopS() }; }
                case "DECLARE":
                    {
                        var all = Collect(n, ref i); var d = new DeclareS();
                        foreach (var part in SplitCommas(all, 1))
                        {
                            if (part.Count == 0 || part[0].Kind != K.Var) throw new SqlError("Incorrect syntax near 'DECLARE'.", 102);
                            int k = 1; if (k < part.Count && part[k].Is("AS")) k++;
                            int eq = part.FindIndex(k, x => x.IsOp("="));
                            var typeNodes = part.GetRange(k, (eq < 0 ? part.Count : eq) - k);
                            if (typeNodes.Count > 0 && typeNodes[0].IsAny("TABLE", "CURSOR"))
                                throw new SqlError("The stand-in does not support table variables or cursors.", 50000);
                            d.Vars.Add((part[0].Low, typeNodes.Count > 0 ? typeNodes[0].Low : null, eq < 0 ? null : part.GetRange(eq + 1, part.Count - eq - 1)));
                        }
                        return d;
                    }
                case "SET":
                    if (At(i + 1).Kind == K.Var)
                    {
                        var all = Collect(n, ref i);
                        if (all.Count < 4 || all[2].Kind != K.Op) throw new SqlError("Incorrect syntax near 'SET'.", 102);
                        return new SetS { Var = all[1].Low, Op = all[2].Text, Expr = all.GetRange(3, all.Count - 3) };
                    }
                    break;
                case "EXEC": case "EXECUTE": return ParseExec(Collect(n, ref i));
                case "COMMIT": case "ROLLBACK": case "SAVE":
                    {
                        var all = Collect(n, ref i); int k = 1;
                        if (k < all.Count && all[k].IsAny("TRAN", "TRANSACTION", "WORK")) k++;
                        return new TranS { Kind = f.Up, Name = k < all.Count ? all[k].Text : null };
                    }
                case "RETURN":
                    { i++; var e = StartsStmt(n, i, null) || At(i).IsAny("END", "ELSE") ? new List<Node>() : Collect(n, ref i, condition: true); return new ReturnS { Expr = e }; }
                // PRINT is parsed and then dropped, so no message reaches the client. SQL Server
                // sends the text to the client as an informational message.
                case "PRINT": Collect(n, ref i); return new NoopS();
                case "RAISERROR": { var all = Collect(n, ref i); return new RaiseS { Args = all.Count > 1 && all[1].Kind == K.Group ? all[1].Kids : new() }; }
                case "THROW": { var all = Collect(n, ref i); return new RaiseS { Args = all.Skip(1).ToList(), Throw = true }; }
                case "BREAK": case "CONTINUE": i++; return new FlowS { Kind = f.Up };
                case "CREATE": case "ALTER":
                    {
                        int k = i + 1;
                        if (At(k).Is("OR") && At(k + 1).IsAny("ALTER", "REPLACE")) k += 2;
                        if (At(k).IsAny("PROC", "PROCEDURE")) { var s = new CreateProcS { Text = text.Substring(f.Pos) }; i = n.Count; return s; }
                        if (At(k).IsAny("VIEW", "FUNCTION", "TRIGGER")) { var s = new SqlS { N = n.GetRange(i, n.Count - i) }; i = n.Count; return s; }
                        break;
                    }
            }
        return new SqlS { N = Collect(n, ref i) };
    }

    static void Until(List<Node> n, ref int i, string text, List<Stmt> body)
    {
        while (true) { var s = One(n, ref i, text); if (s == null) break; body.Add(s); }
    }

    static void Expect(List<Node> n, ref int i, string a, string b)
    {
        while (i < n.Count && n[i].Kind == K.Semi) i++;
        if (i >= n.Count || !n[i].Is(a)) throw new SqlError($"Incorrect syntax: expected {a}{(b == null ? "" : " " + b)}.", 102);
        i++;
        if (b != null) { if (i < n.Count && n[i].Is(b)) i++; else throw new SqlError($"Incorrect syntax: expected {a} {b}.", 102); }
    }

    /// <summary>Collects one statement (or an IF/WHILE condition): up to ';', END/ELSE outside CASE, or
    /// a keyword that starts a new statement (T-SQL needs no separators between statements).</summary>
    static List<Node> Collect(List<Node> n, ref int i, bool condition = false)
    {
        int start = i, caseDepth = 0;
        var st = new StmtState { Head = condition ? "IF" : n[i].Kind == K.Word ? n[i].Up : "" };
        if (!condition) i++;
        for (; i < n.Count; i++)
        {
            var t = n[i];
            if (t.Kind == K.Semi) { var r = n.GetRange(start, i - start); i++; return r; }
            if (t.Kind != K.Word) continue;
            var u = t.Up;
            if (u == "CASE") { caseDepth++; continue; }
            if (u == "END") { if (caseDepth > 0) { caseDepth--; continue; } break; }
            if (caseDepth > 0) continue;
            if (u == "ELSE") break;
            if (i > start && StartsStmt(n, i, st)) break;
        }
        return n.GetRange(start, i - start);
    }

    sealed class StmtState { public string Head; public bool SeenSet, SeenMain; }

    static bool StartsStmt(List<Node> n, int i, StmtState st)
    {
        if (i >= n.Count || n[i].Kind != K.Word) return false;
        var u = n[i].Up; var prev = i > 0 ? n[i - 1] : null; var next = i + 1 < n.Count ? n[i + 1] : null;
        var head = st?.Head ?? "";
        switch (u)
        {
            case "SELECT":
                if (prev != null && prev.IsAny("UNION", "ALL", "EXCEPT", "INTERSECT")) return false;
                if ((head is "INSERT" or "WITH") && !st.SeenMain) { st.SeenMain = true; return false; }
                return true;
            case "INSERT": case "UPDATE": case "DELETE": case "MERGE":
                if (prev != null && head != "SET" && prev.IsAny("ON", "FOR", "AFTER", "OF", "THEN", "INSTEAD")) return false;
                if (prev?.Kind == K.Comma) return false;
                if (head == "WITH" && !st.SeenMain) { st.SeenMain = true; return false; }
                return true;
            case "SET":
                if (head == "UPDATE" && !st.SeenSet) { st.SeenSet = true; return false; }
                if (prev != null && prev.IsAny("DELETE", "UPDATE")) return false;
                return head != "ALTER";
            case "EXEC": case "EXECUTE": return head != "INSERT";
            case "DECLARE": case "PRINT": case "RETURN": case "RAISERROR": case "THROW": case "TRUNCATE": case "USE":
            case "WHILE": case "COMMIT": case "ROLLBACK": case "SAVE": case "GRANT": case "BREAK": case "CONTINUE": case "WAITFOR":
            case "BEGIN": case "CREATE": case "GOTO": case "REVOKE": case "DENY":
                return true;
            case "IF": return prev == null || !prev.IsAny("TABLE", "VIEW", "PROCEDURE", "PROC", "INDEX", "FUNCTION", "TRIGGER", "SCHEMA", "DATABASE", "COLUMN", "CONSTRAINT");
            case "DROP": case "ALTER": return head != "ALTER";
            case "WITH":
                return next != null && next.IsIdent && i + 2 < n.Count && (n[i + 2].Is("AS") || n[i + 2].Kind == K.Group);
        }
        return false;
    }

    public static List<List<Node>> SplitCommas(List<Node> n, int from = 0, int to = -1)
    {
        if (to < 0) to = n.Count;
        var res = new List<List<Node>>(); var cur = new List<Node>();
        for (int i = from; i < to; i++) { if (n[i].Kind == K.Comma) { res.Add(cur); cur = new(); } else cur.Add(n[i]); }
        if (cur.Count > 0 || res.Count > 0) res.Add(cur);
        return res;
    }

    public static ExecS ParseExec(List<Node> all)
    {
        var e = new ExecS(); int k = 1;
        if (k < all.Count && all[k].Kind == K.Group) { e.Dynamic = all[k].Kids; return e; }
        if (k + 1 < all.Count && all[k].Kind == K.Var && all[k + 1].IsOp("=")) { e.RetVar = all[k].Low; k += 2; }
        e.Proc = DottedName(all, ref k);
        foreach (var a in SplitCommas(all, k))
        {
            if (a.Count == 0) continue;
            var v = a;
            if (v.Count > 0 && v[^1].IsAny("OUTPUT", "OUT")) v = v.Take(v.Count - 1).ToList();
            if (v.Count >= 2 && v[0].Kind == K.Var && v[1].IsOp("=")) e.Args.Add((v[0].Low, v.Skip(2).ToList()));
            else e.Args.Add((null, v));
        }
        return e;
    }

    /// <summary>Reads a dotted name (db.dbo.name) and returns its last part.</summary>
    static string DottedName(List<Node> n, ref int i)
    {
        string name = null;
        while (i < n.Count && (n[i].Kind is K.Word or K.QId or K.Var))
        {
            name = n[i++].Text;
            if (i + 1 < n.Count && n[i].Kind == K.Dot) i++; else break;
        }
        return name ?? "";
    }

    /// <summary>Parses CREATE/ALTER PROCEDURE name [(] @p type [= default] [OUTPUT], ... [)] [WITH ...] AS body.</summary>
    public static ProcDef ParseProc(string text)
    {
        var n = Lexer.Lex(text); int i = 1;
        if (n[i].Is("OR")) i += 2;
        i++; // PROC / PROCEDURE
        var p = new ProcDef { Text = text };
        p.Name = DottedName(n, ref i);
        if (i < n.Count && n[i].Kind == K.Semi) i++; // ;1 numbered procedures are not supported
        int asIdx = n.FindIndex(i, x => x.Is("AS"));
        if (p.Name == null || asIdx < 0) throw new SqlError("Incorrect syntax in CREATE PROCEDURE.", 102);
        var head = n.GetRange(i, asIdx - i);
        int w = head.FindIndex(x => x.Is("WITH")); if (w >= 0) head = head.Take(w).ToList();
        if (head.Count == 1 && head[0].Kind == K.Group) head = head[0].Kids;
        foreach (var part in SplitCommas(head))
        {
            if (part.Count == 0 || part[0].Kind != K.Var) continue;
            var pp = new ProcParam { Name = part[0].Low };
            int k = 1; if (k < part.Count && part[k].Is("AS")) k++;
            if (k < part.Count) pp.Type = part[k].Low;
            int eq = part.FindIndex(x => x.IsOp("="));
            var rest = eq < 0 ? new List<Node>() : part.Skip(eq + 1).ToList();
            if (part.Any(x => x.IsAny("OUTPUT", "OUT"))) { pp.Output = true; rest.RemoveAll(x => x.IsAny("OUTPUT", "OUT", "READONLY")); }
            if (eq >= 0) pp.Default = rest;
            p.Params.Add(pp);
        }
        p.Body = text.Substring(n[asIdx].End);
        p.Name = p.Name.ToLowerInvariant();
        return p;
    }
}

// ---------------------------------------------------------------------------------------------
/// <summary>The result of translating one T-SQL statement.</summary>
sealed class Translated
{
    public List<string> Sql = new();
    public string Kind = "OTHER";                // SELECT, INSERT, UPDATE, DELETE, OTHER
    public List<string> Columns;                 // select-list spellings ("" = unnamed), null if '*' or unknown
    public Dictionary<string, string> Aliases = new(), Idents = new();
    public bool Ddl;
    public string ResyncIdentity;                // SET IDENTITY_INSERT t OFF: resync t's sequence
    public (string Table, List<(string Col, string Type)> Cols) NewTable;
}

static class Sql
{
    public static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase) {
        "select","from","where","group","order","by","having","union","all","except","intersect","join","inner","left","right",
        "full","outer","cross","on","and","or","not","in","is","null","like","between","exists","case","when","then","else","end",
        "as","distinct","top","into","values","set","insert","update","delete","with","over","partition","asc","desc","limit",
        "offset","fetch","next","rows","only","for","option","apply","pivot","unpivot","collate","escape","output","window","percent","ties","within" };
    // PostgreSQL's reserved words (and those that cannot be column names): quoted when they are identifiers.
    static readonly HashSet<string> PgReserved = new(StringComparer.OrdinalIgnoreCase) {
        "all","analyse","analyze","and","any","array","as","asc","asymmetric","both","case","cast","check","collate","column",
        "constraint","create","current_catalog","current_date","current_role","current_time","current_timestamp","current_user",
        "default","deferrable","desc","distinct","do","else","end","except","false","fetch","for","foreign","from","grant","group",
        "having","in","initially","intersect","into","lateral","leading","limit","localtime","localtimestamp","not","null","offset",
        "on","only","or","order","placing","primary","references","returning","select","session_user","some","symmetric",
        "system_user","table","then","to","trailing","true","union","unique","user","using","variadic","when","where","window","with",
        "authorization","binary","collation","concurrently","cross","current_schema","freeze","full","ilike","inner","is","isnull",
        "join","left","like","natural","notnull","outer","overlaps","right","similar","tablesample","verbose" };
    // Reserved in PostgreSQL but no keywords of T-SQL: a bare one is always an identifier.
    static readonly HashSet<string> AlwaysQuote = new(StringComparer.OrdinalIgnoreCase) {
        "analyse","analyze","array","asymmetric","both","collation","concurrently","current_catalog","current_role","deferrable","do",
        "freeze","ilike","initially","isnull","lateral","leading","limit","localtime","localtimestamp","natural","notnull","overlaps",
        "placing","returning","similar","symmetric","tablesample","trailing","variadic","verbose","window","binary" };
    public static readonly HashSet<string> NumericTypes = new(StringComparer.OrdinalIgnoreCase) {
        "int","integer","bigint","smallint","tinyint","decimal","numeric","dec","float","real","money","smallmoney" };

    public static string Emit(List<Node> ns) { var sb = new StringBuilder(); Emit(ns, sb); return sb.ToString(); }

    static bool Wordish(Node n) => n.Kind is K.Word or K.QId or K.Num or K.Str or K.Var or K.Raw;

    static void Emit(List<Node> ns, StringBuilder sb)
    {
        for (int i = 0; i < ns.Count; i++)
        {
            var n = ns[i]; var prev = i > 0 ? ns[i - 1] : null;
            bool space = n.Sp || (prev != null && Wordish(prev) && Wordish(n)) || (prev?.Kind == K.Op && n.Kind == K.Op);
            if (n.Kind is K.Comma or K.Dot or K.Semi || prev?.Kind == K.Dot) space = false;
            if (space && sb.Length > 0 && sb[^1] != ' ' && sb[^1] != '(') sb.Append(' ');
            switch (n.Kind)
            {
                case K.Group: sb.Append('('); Emit(n.Kids, sb); sb.Append(')'); break;
                case K.Str: sb.Append('\'').Append(n.Text.Replace("'", "''").Replace("\0", "")).Append('\''); break;
                case K.QId: sb.Append(Ident(n.Text)); break;
                case K.Word: sb.Append(WordOut(ns, i)); break;
                case K.Num:
                    if (n.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) sb.Append("'\\x").Append(n.Text[2..]).Append("'::bytea");
                    else sb.Append(n.Text);
                    break;
                case K.Var: throw new SqlError($"Must declare the scalar variable \"{n.Text}\".", 137, 15, 2);
                default: sb.Append(n.Text); break;
            }
        }
    }

    static bool Simple(string s) => s.Length > 0 && (char.IsLetter(s[0]) || s[0] == '_') && s.All(c => char.IsLetterOrDigit(c) || c == '_');

    public static string Ident(string name) =>
        Simple(name) && !PgReserved.Contains(name) ? name : "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";

    static string WordOut(List<Node> ns, int i)
    {
        var n = ns[i]; var w = n.Text;
        if (w.StartsWith('#')) return Ident(w);
        Node prev = i > 0 ? ns[i - 1] : null, next = i + 1 < ns.Count ? ns[i + 1] : null;
        if (prev?.Kind == K.Dot && PgReserved.Contains(w)) return "\"" + w.ToLowerInvariant() + "\"";
        if (AlwaysQuote.Contains(w)) return "\"" + w.ToLowerInvariant() + "\"";
        switch (n.Low)
        {
            case "offset": return next != null && next.Kind is K.Num or K.Str or K.Group or K.Raw ? w : "\"offset\"";
            case "fetch": return next != null && next.IsAny("NEXT", "FIRST") ? w : "\"fetch\"";
            case "only": return prev != null && prev.IsAny("ROW", "ROWS") ? w : "\"only\"";
        }
        return w;
    }

    // ----- select lists ----------------------------------------------------------------------
    static readonly string[] SelectEnd = { "FROM", "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "FOR", "OPTION", "WINDOW" };

    /// <summary>The items of the select list of the SELECT at s[sel]: [start, end) ranges.</summary>
    public static List<(int A, int B)> SelectItems(List<Node> s, int sel, out int end)
    {
        int j = sel + 1;
        if (j < s.Count && s[j].IsAny("DISTINCT", "ALL")) j++;
        if (j < s.Count && s[j].Is("TOP"))
        {
            j += 2;
            if (j < s.Count && s[j].Is("PERCENT")) j++;
            if (j + 1 < s.Count && s[j].Is("WITH") && s[j + 1].Is("TIES")) j += 2;
        }
        var items = new List<(int, int)>(); int a = j; end = j;
        for (; end < s.Count; end++)
        {
            var t = s[end];
            if (t.Kind == K.Semi || (t.Kind == K.Word && SelectEnd.Contains(t.Up) && !(t.Is("GROUP") && end > 0 && s[end - 1].Is("WITHIN")))) break;
            if (t.Kind == K.Comma) { items.Add((a, end)); a = end + 1; }
        }
        if (end > a) items.Add((a, end));
        return items;
    }

    /// <summary>The output name of a select item: its alias or column name, "" for an unnamed
    /// expression, null for '*'. aliasAt tells where an explicit alias sits (-1 none).</summary>
    static string ItemName(List<Node> s, int a, int b, out int aliasAt, out bool eqForm)
    {
        aliasAt = -1; eqForm = false; int len = b - a;
        if (len <= 0) return "";
        var last = s[b - 1];
        if (len >= 3 && (s[a].Kind == K.QId || (s[a].Kind == K.Word && s[a].IsIdent)) && s[a + 1].IsOp("=")) { eqForm = true; return s[a].Text; }
        if (len >= 3 && s[a].Kind == K.Str && s[a + 1].IsOp("=")) { eqForm = true; return s[a].Text; }
        if (last.IsOp("*")) return len == 1 || s[b - 2].Kind == K.Dot ? null : "";
        if (len >= 2 && s[b - 2].Is("AS")) { aliasAt = b - 1; return last.Text; }
        bool chain = true;
        for (int k = a; k < b; k++) if ((k - a) % 2 == 0 ? !(s[k].Kind is K.Word or K.QId) : s[k].Kind != K.Dot) chain = false;
        if (chain && len % 2 == 1) return last.Text;
        if (len >= 2 && (last.Kind is K.QId or K.Str || (last.Kind == K.Word && last.IsIdent)) && !(s[b - 2].Kind is K.Op or K.Dot or K.Comma) && !s[b - 2].IsAny("SELECT", "DISTINCT", "ALL", "TOP", "CASE", "WHEN", "THEN", "ELSE", "AND", "OR", "NOT", "IS", "IN", "LIKE", "BETWEEN"))
        { aliasAt = b - 1; return last.Text; }
        return "";
    }

    /// <summary>Spellings of the result columns of a query statement; null when not knowable ('*').</summary>
    public static List<string> ResultColumns(List<Node> s)
    {
        int sel = s.FindIndex(x => x.Is("SELECT"));
        if (sel < 0) return null;
        var res = new List<string>();
        foreach (var (a, b) in SelectItems(s, sel, out int end))
        {
            var name = ItemName(s, a, b, out _, out _);
            if (name == null)
            {
                // a bare '*' over one derived table: that table's columns, as it spells them
                var inner = b - a == 1 ? DerivedColumns(s, end) : null;
                if (inner == null) return null;
                res.AddRange(inner);
                continue;
            }
            res.Add(name);
        }
        return res;
    }

    /// <summary>The result columns of "FROM (SELECT ..) [AS] x" at s[from] when that derived table
    /// is all the FROM clause holds; null otherwise.</summary>
    static List<string> DerivedColumns(List<Node> s, int from)
    {
        if (from + 1 >= s.Count || !s[from].Is("FROM") || s[from + 1].Kind != K.Group) return null;
        int k = from + 2;
        if (k < s.Count && s[k].Is("AS")) k++;
        if (k < s.Count && s[k].IsIdent) k++;
        if (k < s.Count && !(s[k].Kind == K.Semi || s[k].IsAny("WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "OPTION"))) return null;
        var kids = s[from + 1].Kids;
        return kids.Count > 0 && kids[0].Is("SELECT") ? ResultColumns(kids) : null;
    }

    static void CollectNames(List<Node> s, Translated t)
    {
        for (int i = 0; i < s.Count; i++)
        {
            var n = s[i];
            if (n.Kind == K.Group) CollectNames(n.Kids, t);
            else if (n.Kind is K.Word or K.QId) t.Idents.TryAdd(n.Text.ToLowerInvariant(), n.Text);
            if (n.Is("SELECT"))
                foreach (var (a, b) in SelectItems(s, i, out _))
                {
                    var name = ItemName(s, a, b, out int at, out bool eq);
                    if (!string.IsNullOrEmpty(name) && (at >= 0 || eq)) t.Aliases.TryAdd(name.ToLowerInvariant(), name);
                }
        }
    }

    // ----- translation -------------------------------------------------------------------------
    public static Translated Translate(List<Node> s)
    {
        var t = new Translated();
        if (s.Count == 0) return t;
        CollectNames(s, t);
        var f = s[0]; var u = f.Kind == K.Word ? f.Up : "";
        if (u == "WITH") { var main = s.FirstOrDefault(x => x.IsAny("SELECT", "INSERT", "UPDATE", "DELETE")); u = main?.Up ?? u; }
        else if (f.Kind == K.Group) u = "SELECT";
        switch (u)
        {
            case "SELECT":
                t.Kind = "SELECT"; t.Columns = ResultColumns(s);
                if (s.Any(x => x.Is("INTO"))) { t.Kind = "OTHER"; t.Ddl = true; }
                t.Sql.Add(Emit(Level(s))); break;
            case "INSERT": t.Kind = "INSERT"; t.Sql.Add(Emit(Level(Insert(s)))); break;
            case "UPDATE": t.Kind = "UPDATE"; t.Sql.Add(Emit(Level(Update(s)))); break;
            case "DELETE": t.Kind = "DELETE"; t.Sql.Add(Emit(Level(Delete(s)))); break;
            case "CREATE": t.Ddl = true; Create(s, t, false); break;
            case "ALTER": t.Ddl = true; if (s.Count > 1 && s[1].Is("TABLE")) AlterTable(s, t); else Create(s, t, true); break;
            case "DROP":
                t.Ddl = true;
                if (s.Count > 2 && s[1].Is("INDEX")) { int on = s.FindIndex(x => x.Is("ON")); t.Sql.Add(Emit(Level(on < 0 ? s : s.Take(on).ToList()))); }
                else t.Sql.Add(Emit(Level(s)));
                break;
            case "TRUNCATE": t.Ddl = true; t.Sql.Add(Emit(Level(s)) + " RESTART IDENTITY"); break;
            // Only SET IDENTITY_INSERT t OFF has an effect here: it asks for t's sequence to be
            // resynced. Session options such as DATEFORMAT or LANGUAGE change how SQL Server reads
            // and shows later values, but they do nothing here.
            case "SET":
                if (s.Count >= 4 && s[1].Is("IDENTITY_INSERT") && s[^1].Is("OFF")) t.ResyncIdentity = Bare(s.GetRange(2, s.Count - 3));
                break; // other SET options have no PostgreSQL counterpart worth having
            case "WAITFOR":
                // Only WAITFOR DELAY with a string literal sleeps. WAITFOR TIME, which in SQL
                // Server waits until a clock time, produces no SQL and returns at once.
                if (s.Count > 2 && s[1].Is("DELAY") && s[2].Kind == K.Str) t.Sql.Add($"SELECT FROM pg_sleep(extract(epoch FROM interval '{s[2].Text.Replace("'", "''")}'))");
                break;
            // These statements produce no SQL. USE switches no database, and GRANT, DENY and
            // REVOKE change no permissions, unlike in SQL Server.
            case "USE": case "PRINT": case "GRANT": case "DENY": case "REVOKE": case "CHECKPOINT": case "DBCC": break;
            default: t.Sql.Add(Emit(Level(s))); break;
        }
        return t;
    }

    /// <summary>The last name of a dotted name (dbo.Users -> Users).</summary>
    static string Bare(List<Node> n) => n.LastOrDefault(x => x.Kind is K.Word or K.QId)?.Text;

    static List<Node> Range(List<Node> s, int a, int b) => s.GetRange(a, Math.Max(0, b - a));
    static int Find(List<Node> s, int from, params string[] words) { for (int i = from; i < s.Count; i++) if (s[i].IsAny(words)) return i; return -1; }

    // INSERT [INTO] t [(cols)] [OUTPUT inserted.x, ...] VALUES/SELECT ... -> INSERT INTO t ... RETURNING x
    static List<Node> Insert(List<Node> s)
    {
        s = EmptyAsText(s);
        var o = new List<Node> { s[0] }; int i = 1;
        if (i < s.Count && !s[i].Is("INTO")) o.Add(Node.R("INTO")); 
        int outIdx = Find(s, i, "OUTPUT");
        if (outIdx < 0) { o.AddRange(Range(s, i, s.Count)); return o; }
        int valIdx = Find(s, outIdx, "VALUES", "SELECT", "DEFAULT", "EXEC", "EXECUTE");
        if (valIdx < 0) valIdx = s.Count;
        o.AddRange(Range(s, i, outIdx)); o.AddRange(Range(s, valIdx, s.Count));
        o.Add(Node.R("RETURNING")); o.AddRange(Returning(Range(s, outIdx + 1, valIdx)));
        return o;
    }

    // VALUES (.., '', ..): typed text, so that an int column takes 0 and a datetime column 1900-01-01
    // by compat.sql's assignment casts, as in T-SQL
    static List<Node> EmptyAsText(List<Node> s)
    {
        int v = Find(s, 1, "VALUES");
        if (v < 0) return s;
        s = new List<Node>(s);
        for (int k = v + 1; k < s.Count && s[k].Kind is K.Group or K.Comma; k++)
        {
            if (s[k].Kind != K.Group) continue;
            var g = s[k].Kids;
            s[k] = Node.G(g.Select((x, j) => x.Kind == K.Str && x.Text == "" && (j == 0 || g[j - 1].Kind == K.Comma) && (j == g.Count - 1 || g[j + 1].Kind == K.Comma)
                ? Node.R("CAST('' AS text)") : x).ToList(), s[k].Sp);
        }
        return s;
    }

    static List<Node> Returning(List<Node> items)
    {
        var o = new List<Node>();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].IsAny("INSERTED", "DELETED") && i + 1 < items.Count && items[i + 1].Kind == K.Dot) { i++; continue; }
            // OUTPUT ... INTO, which SQL Server uses to write the returned rows into a table, is
            // refused here.
            if (items[i].Is("INTO")) throw new SqlError("OUTPUT ... INTO is not supported by the stand-in.");
            o.Add(items[i]);
        }
        return o;
    }

    static readonly string[] JoinWords = { "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER" };

    /// <summary>Table reference: strips hints; returns table nodes and alias (or null).</summary>
    static (List<Node> Table, string Alias) RefParts(List<Node> r)
    {
        r = r.Where((x, k) => !(x.Kind == K.Group && k > 0 && IsHint(x)) && !(x.Is("WITH") && k + 1 < r.Count && r[k + 1].Kind == K.Group && IsHint(r[k + 1]))).ToList();
        if (r.Count >= 2 && r[^1].IsIdent && r[^2].Kind != K.Dot) { var alias = r[^1].Text; int e = r.Count - 1; if (r[e - 1].Is("AS")) e--; return (r.Take(e).ToList(), alias); }
        return (r, null);
    }

    static string RefName(List<Node> r) { var (tb, al) = RefParts(r); return al ?? Bare(tb); }

    /// <summary>Rewrites T-SQL's "target ... FROM F" (UPDATE/DELETE with a FROM naming the target) into
    /// PostgreSQL's form: the target becomes the statement's table; the rest of F goes to FROM/USING.</summary>
    static (List<Node> Target, List<Node> From, List<Node> Cond)? MergeFrom(string target, List<Node> f)
    {
        int e = f.FindIndex(x => x.Kind == K.Comma || x.IsAny(JoinWords)); if (e < 0) e = f.Count;
        var first = Range(f, 0, e);
        var (tb, alias) = RefParts(first);
        if (!Eq(target, alias) && !Eq(target, Bare(tb))) return null;
        if (e == f.Count) return (first, null, null);
        if (f[e].Kind == K.Comma) return (first, Range(f, e + 1, f.Count), null);
        int js = f[e].Is("JOIN") ? e + 1 : f[e].Is("INNER") && e + 1 < f.Count && f[e + 1].Is("JOIN") ? e + 2 : -1;
        if (js < 0) return null;
        int on = Find(f, js, "ON"); if (on < 0) return null;
        int ce = f.FindIndex(on + 1, x => x.IsAny(JoinWords)); if (ce < 0) ce = f.Count;
        var rest = Range(f, js, on); rest.AddRange(Range(f, ce, f.Count));
        for (int k = 0; k + 1 < rest.Count; k++) if ((rest[k].Kind is K.Word or K.QId) && Eq(rest[k].Text, target) && rest[k + 1].Kind == K.Dot) return null;
        return (first, rest, Range(f, on + 1, ce));
    }

    static bool Eq(string a, string b) => a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    static List<Node> Where(List<Node> cond, List<Node> where, List<Node> extra = null)
    {
        var parts = new[] { extra, cond, where }.Where(x => x != null && x.Count > 0).ToList();
        var o = new List<Node>();
        if (parts.Count == 0) return o;
        o.Add(Node.R("WHERE"));
        for (int k = 0; k < parts.Count; k++) { if (k > 0) o.Add(Node.R("AND")); o.Add(Node.G(parts[k])); }
        return o;
    }

    static List<Node> Update(List<Node> s)
    {
        int i = 1;
        if (i < s.Count && s[i].Is("TOP")) i += 2;
        int set = Find(s, i, "SET"); if (set < 0) return s;
        var target = Range(s, i, set); var tname = Bare(RefParts(target).Table);
        int from = Find(s, set, "FROM"), where = Find(s, set, "WHERE"), outp = Find(s, set, "OUTPUT"), opt = Find(s, set, "OPTION");
        int endAll = opt < 0 ? s.Count : opt;
        int setEnd = new[] { from, where, outp, endAll }.Where(x => x >= 0).Min();
        var sets = new List<Node>();
        foreach (var item in Parser.SplitCommas(s, set + 1, setEnd))
        {
            var it = item;
            if (it.Count > 3 && it[1].Kind == K.Dot && it[3].Kind == K.Op) it = it.Skip(2).ToList();
            if (it.Count > 2 && it[1].Kind == K.Op && it[1].Text.Length == 2 && it[1].Text[1] == '=' && it[1].Text[0] != '<' && it[1].Text[0] != '>' && it[1].Text[0] != '!')
                it = new List<Node> { it[0], new Node(K.Op, "="), it[0], new Node(K.Op, it[1].Text[..1]), Node.G(it.Skip(2).ToList()) };
            // col = '': typed text, so that a datetime column takes 1900-01-01 by compat.sql's assignment cast
            if (it.Count == 3 && it[1].IsOp("=") && it[2].Kind == K.Str && it[2].Text == "") it = new List<Node> { it[0], it[1], Node.R("CAST('' AS text)") };
            if (sets.Count > 0) sets.Add(Node.Comma());
            sets.AddRange(it);
        }
        var ret = outp < 0 ? null : Returning(Range(s, outp + 1, new[] { from, where, endAll }.Where(x => x > outp).DefaultIfEmpty(endAll).Min()));
        var whereN = where < 0 ? null : Range(s, where + 1, endAll);
        var o = new List<Node> { s[0] };
        if (from < 0) { o.AddRange(target); o.Add(Node.R("SET")); o.AddRange(sets); o.AddRange(Where(null, whereN)); }
        else
        {
            var f = Range(s, from + 1, where < 0 ? endAll : where);
            var m = MergeFrom(tname, f);
            if (m != null)
            {
                o.AddRange(m.Value.Target); o.Add(Node.R("SET")); o.AddRange(sets);
                if (m.Value.From != null && m.Value.From.Count > 0) { o.Add(Node.R("FROM")); o.AddRange(m.Value.From); }
                o.AddRange(Where(m.Value.Cond, whereN));
            }
            else
            {
                var tref = FindRef(f, tname);
                if (tref == null) { o.AddRange(target); o.Add(Node.R("SET")); o.AddRange(sets); o.Add(Node.R("FROM")); o.AddRange(f); o.AddRange(Where(null, whereN)); }
                else
                {   // the target is joined in the middle of F: join on the row id
                    o.AddRange(tref); o.Add(Node.R("AS __t SET")); o.AddRange(sets); o.Add(Node.R("FROM")); o.AddRange(f);
                    o.AddRange(Where(null, whereN, new List<Node> { Node.R("__t.ctid ="), new Node(K.QId, tname), new Node(K.Dot, ".", false), Node.R("ctid") }));
                }
            }
        }
        if (ret != null) { o.Add(Node.R("RETURNING")); o.AddRange(ret); }
        return o;
    }

    static List<Node> FindRef(List<Node> f, string name)
    {
        int a = 0;
        for (int k = 0; k <= f.Count; k++)
        {
            if (k == f.Count || f[k].Kind == K.Comma || f[k].IsAny(JoinWords) || f[k].Is("ON"))
            {
                if (k > a && !f[a].IsAny(JoinWords)) { var r = Range(f, a, k); if (Eq(RefName(r), name)) return RefParts(r).Table; }
                if (k < f.Count && f[k].Is("ON")) { while (k + 1 < f.Count && !f[k + 1].IsAny(JoinWords) && f[k + 1].Kind != K.Comma) k++; }
                a = k + 1;
            }
        }
        return null;
    }

    static List<Node> Delete(List<Node> s)
    {
        int i = 1;
        if (i < s.Count && s[i].Is("TOP")) i += 2;
        if (i < s.Count && s[i].Is("FROM")) i++;
        int from = Find(s, i, "FROM"), where = Find(s, i, "WHERE"), outp = Find(s, i, "OUTPUT"), opt = Find(s, i, "OPTION");
        int endAll = opt < 0 ? s.Count : opt;
        int tEnd = new[] { from, where, outp, endAll }.Where(x => x >= 0).Min();
        var target = Range(s, i, tEnd); var tname = Bare(RefParts(target).Table);
        var ret = outp < 0 ? null : Returning(Range(s, outp + 1, new[] { from, where, endAll }.Where(x => x > outp).DefaultIfEmpty(endAll).Min()));
        var whereN = where < 0 ? null : Range(s, where + 1, endAll);
        var o = new List<Node> { s[0], Node.R("FROM") };
        if (from < 0) { o.AddRange(target); o.AddRange(Where(null, whereN)); }
        else
        {
            var f = Range(s, from + 1, where < 0 ? endAll : where);
            var m = MergeFrom(tname, f);
            if (m != null)
            {
                o.AddRange(m.Value.Target);
                if (m.Value.From != null && m.Value.From.Count > 0) { o.Add(Node.R("USING")); o.AddRange(m.Value.From); }
                o.AddRange(Where(m.Value.Cond, whereN));
            }
            else
            {
                var tref = FindRef(f, tname) ?? target;
                o.AddRange(tref); o.Add(Node.R("AS __t USING")); o.AddRange(f);
                o.AddRange(Where(null, whereN, new List<Node> { Node.R("__t.ctid ="), new Node(K.QId, tname), new Node(K.Dot, ".", false), Node.R("ctid") }));
            }
        }
        if (ret != null) { o.Add(Node.R("RETURNING")); o.AddRange(ret); }
        return o;
    }

    // ----- DDL ---------------------------------------------------------------------------------
    static void Create(List<Node> s, Translated t, bool alter)
    {
        int i = 1;
        if (s[i].Is("OR") && i + 1 < s.Count && s[i + 1].IsAny("ALTER", "REPLACE")) { i += 2; alter = true; }
        bool temp = false;
        if (s[i].IsAny("TEMP", "TEMPORARY")) { temp = true; i++; }
        if (s[i].Is("TABLE")) { CreateTable(s, i + 1, t, temp); return; }
        if (s[i].Is("VIEW"))
        {
            int asIdx = Find(s, i, "AS");
            var nameNodes = Range(s, i + 1, asIdx);
            int w = nameNodes.FindIndex(x => x.Is("WITH")); if (w >= 0) nameNodes = nameNodes.Take(w).ToList();
            var name = Bare(nameNodes);
            var q = Range(s, asIdx + 1, s.Count);
            // T-SQL allows ORDER BY in a view with TOP 100 PERCENT; ExtractTop drops the TOP
            if (alter) t.Sql.Add("DROP VIEW IF EXISTS " + Ident(name));
            t.Sql.Add("CREATE VIEW " + Emit(StripDbo(nameNodes)) + " AS " + Emit(Level(q)));
            var cols = ResultColumns(q);
            t.NewTable = (name, (cols ?? new List<string>()).Where(c => c != "").Select(c => (c, (string)null)).ToList());
            return;
        }
        int k = i;
        if (s[k].Is("UNIQUE")) k++;
        if (s[k].IsAny("CLUSTERED", "NONCLUSTERED")) k++;
        if (s[k].Is("INDEX"))
        {
            var o = new List<Node>();
            for (int j = 0; j < s.Count; j++)
            {
                if (s[j].IsAny("CLUSTERED", "NONCLUSTERED")) continue;
                if (s[j].IsAny("WITH", "INCLUDE") && j + 1 < s.Count && s[j + 1].Kind == K.Group) { j++; continue; }
                if (s[j].Is("ON") && o.Any(x => x.Kind == K.Group)) { j++; continue; } // ON [PRIMARY] filegroup
                if (s[j].Kind == K.Group) { o.Add(Node.G(s[j].Kids.Where(x => !x.IsAny("ASC", "DESC")).ToList())); continue; }
                o.Add(s[j]);
            }
            t.Sql.Add(Emit(Level(o)));
            return;
        }
        // CREATE SCHEMA, DATABASE, LOGIN, USER, ROLE, STATISTICS, TYPE and SYNONYM succeed without
        // effect here, while SQL Server creates those objects.
        if (s[i].IsAny("SCHEMA", "DATABASE", "LOGIN", "USER", "ROLE", "STATISTICS", "TYPE", "SYNONYM")) return;
        t.Sql.Add(Emit(Level(s)));
    }

    static List<Node> StripDbo(List<Node> n)
    {
        var o = new List<Node>();
        for (int i = 0; i < n.Count; i++)
        {
            if ((n[i].Is("dbo") || (n[i].Kind == K.QId && Eq(n[i].Text, "dbo"))) && i + 1 < n.Count && n[i + 1].Kind == K.Dot) { i++; if (o.Count >= 2 && o[^1].Kind == K.Dot) o.RemoveRange(o.Count - 2, 2); continue; }
            o.Add(n[i]);
        }
        return o;
    }

    static readonly string[] ColOpts = { "NOT", "NULL", "CONSTRAINT", "PRIMARY", "UNIQUE", "CHECK", "REFERENCES", "IDENTITY", "COLLATE", "DEFAULT", "ROWGUIDCOL", "SPARSE", "FILESTREAM", "FOREIGN" };

    static void CreateTable(List<Node> s, int i, Translated t, bool temp)
    {
        int g = s.FindIndex(i, x => x.Kind == K.Group);
        var nameNodes = StripDbo(Range(s, i, g));
        var name = Bare(nameNodes);
        if (name.StartsWith('#')) temp = true;
        var cols = new List<(string, string)>();
        var defs = new List<List<Node>>();
        foreach (var item in Parser.SplitCommas(s[g].Kids))
        {
            if (item.Count == 0) continue;
            if (item[0].IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK"))
            {
                var c = new List<Node>();
                for (int j = 0; j < item.Count; j++)
                {
                    if (item[j].IsAny("CLUSTERED", "NONCLUSTERED")) continue;
                    if (item[j].Is("WITH") && j + 1 < item.Count && item[j + 1].Kind == K.Group) { j++; continue; }
                    if (item[j].Is("WITH") && j + 1 < item.Count && item[j + 1].IsAny("CHECK", "NOCHECK")) { j++; continue; }
                    if (item[j].Is("ON") && j + 1 < item.Count && !item[j + 1].IsAny("DELETE", "UPDATE")) { j++; continue; }
                    if (item[j].Is("NOT") && j + 2 < item.Count && item[j + 1].Is("FOR") && item[j + 2].Is("REPLICATION")) { j += 2; continue; }
                    if (item[j].Kind == K.Group && !item[0].Is("CHECK") && !(j > 0 && item[j - 1].Is("CHECK"))) { c.Add(Node.G(item[j].Kids.Where(x => !x.IsAny("ASC", "DESC")).ToList())); continue; }
                    c.Add(item[j]);
                }
                defs.Add(Level(c));
                continue;
            }
            if (item[0].Is("INDEX")) continue;
            var col = item[0].Text; int k = 1;
            if (k < item.Count && item[k].Is("AS")) continue; // computed column: not supported, skipped
            int te = item.FindIndex(k, x => x.IsAny(ColOpts)); if (te < 0) te = item.Count;
            var typeNodes = Range(item, k, te);
            var baseType = typeNodes.FirstOrDefault(x => x.Kind is K.Word or K.QId)?.Low ?? "";
            var pgType = MapType(typeNodes);
            var o = new List<Node> { item[0], Node.R(pgType) };
            for (int j = te; j < item.Count; j++)
            {
                var x = item[j];
                if (x.Is("IDENTITY"))
                {
                    if (!(pgType is "int" or "bigint" or "smallint")) o[1] = Node.R(pgType.StartsWith("numeric") ? "bigint" : "int");
                    string seed = "1", inc = "1";
                    if (j + 1 < item.Count && item[j + 1].Kind == K.Group)
                    {
                        var a = Parser.SplitCommas(item[j + 1].Kids); j++;
                        if (a.Count == 2) { seed = Emit(a[0]); inc = Emit(a[1]); }
                    }
                    o.Add(Node.R("GENERATED BY DEFAULT AS IDENTITY" + (seed == "1" && inc == "1" ? "" : $" (START WITH {seed} INCREMENT BY {inc})")));
                    continue;
                }
                if (x.IsAny("CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL", "SPARSE", "FILESTREAM")) continue;
                if (x.Is("COLLATE")) { j++; continue; }
                if (x.Is("NOT") && j + 2 < item.Count && item[j + 1].Is("FOR") && item[j + 2].Is("REPLICATION")) { j += 2; continue; }
                if (x.Is("WITH") && j + 1 < item.Count && item[j + 1].Kind == K.Group) { j++; continue; }
                if (x.Is("DEFAULT"))
                {
                    int de = item.FindIndex(j + 1, y => y.IsAny(ColOpts)); if (de < 0) de = item.Count;
                    o.Add(x); o.AddRange(Level(Range(item, j + 1, de))); j = de - 1; continue;
                }
                if (x.Kind == K.Group) { o.Add(Node.G(Level(x.Kids))); continue; }
                o.Add(x);
            }
            defs.Add(o);
            cols.Add((col, baseType));
        }
        var sb = new StringBuilder(temp ? "CREATE TEMP TABLE " : "CREATE TABLE ");
        sb.Append(Emit(nameNodes)).Append(" (");
        sb.Append(string.Join(", ", defs.Select(Emit))).Append(')');
        t.Sql.Add(sb.ToString());
        if (!temp) t.NewTable = (name, cols);
    }

    static void AlterTable(List<Node> s, Translated t)
    {
        int i = 2;
        while (i < s.Count && (s[i].Kind is K.Word or K.QId or K.Dot) && !s[i].IsAny("ADD", "ALTER", "DROP", "WITH", "CHECK", "NOCHECK")) i++;
        var tbl = Emit(StripDbo(Range(s, 2, i)));
        var tname = Bare(Range(s, 2, i));
        if (i < s.Count && s[i].Is("WITH")) i += 2;             // WITH CHECK / NOCHECK
        if (i >= s.Count) return;
        var act = s[i];
        // CHECK or NOCHECK CONSTRAINT does nothing here, so the constraints stay as PostgreSQL
        // enforces them. SQL Server turns checking of the named constraints on or off.
        if (act.IsAny("CHECK", "NOCHECK")) return;               // (NO)CHECK CONSTRAINT x
        if (act.Is("ADD"))
        {
            foreach (var item in Parser.SplitCommas(s, i + 1))
            {
                if (item.Count == 0) continue;
                int dflt = item.FindIndex(x => x.Is("DEFAULT")), forIdx = item.FindIndex(x => x.Is("FOR"));
                if (dflt >= 0 && forIdx > dflt)
                { t.Sql.Add($"ALTER TABLE {tbl} ALTER COLUMN {Emit(Range(item, forIdx + 1, item.Count))} SET DEFAULT {Emit(Level(Range(item, dflt + 1, forIdx)))}"); continue; }
                if (item[0].IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK"))
                {
                    var tmp = new Translated();
                    CreateTable(new List<Node> { Node.W("x"), Node.G(item) }, 0, tmp, true);
                    var body = tmp.Sql[0]; body = body[(body.IndexOf('(') + 1)..^1];
                    t.Sql.Add($"ALTER TABLE {tbl} ADD {body}");
                }
                else
                {
                    var tmp = new Translated();
                    CreateTable(new List<Node> { Node.W("x"), Node.G(item) }, 0, tmp, false);
                    var body = tmp.Sql[0]; body = body[(body.IndexOf('(') + 1)..^1];
                    t.Sql.Add($"ALTER TABLE {tbl} ADD COLUMN {body}");
                    t.NewTable = (tname, tmp.NewTable.Cols);
                }
            }
            return;
        }
        if (act.Is("ALTER") && i + 2 < s.Count && s[i + 1].Is("COLUMN"))
        {
            var col = Emit(new List<Node> { s[i + 2] });
            int te = s.FindIndex(i + 3, x => x.IsAny("NOT", "NULL", "COLLATE")); if (te < 0) te = s.Count;
            var typ = MapType(Range(s, i + 3, te));
            t.Sql.Add($"ALTER TABLE {tbl} ALTER COLUMN {col} TYPE {typ} USING {col}::{typ}");
            if (te < s.Count && s[te].Is("NOT")) t.Sql.Add($"ALTER TABLE {tbl} ALTER COLUMN {col} SET NOT NULL");
            else if (te < s.Count && s[te].Is("NULL")) t.Sql.Add($"ALTER TABLE {tbl} ALTER COLUMN {col} DROP NOT NULL");
            return;
        }
        t.Sql.Add(Emit(Level(s)));
    }

    /// <summary>T-SQL type -> PostgreSQL type (type name node, optional (args) group).</summary>
    public static string MapType(List<Node> n)
    {
        var nameNode = n.FirstOrDefault(x => x.Kind is K.Word or K.QId);
        if (nameNode == null) return "text";
        var name = nameNode.Low; var g = n.FirstOrDefault(x => x.Kind == K.Group);
        var args = g == null ? new List<string>() : Parser.SplitCommas(g.Kids).Select(a => Emit(a).Trim().ToLowerInvariant()).ToList();
        string a0 = args.Count > 0 ? args[0] : null;
        switch (name)
        {
            case "nvarchar": case "varchar": case "sysname": case "character":
                return name == "sysname" ? "varchar(128)" : a0 == "max" ? "text" : a0 != null ? $"varchar({a0})" : "varchar";
            case "nchar": case "char": return $"char({a0 ?? "1"})";
            case "text": case "ntext": case "xml": case "sql_variant": return "text";
            case "int": case "integer": return "int";
            case "bigint": return "bigint";
            // smallint also accepts negative numbers and values above 255, which SQL Server's
            // tinyint rejects.
            case "smallint": case "tinyint": return "smallint";
            // A smallint keeps any number stored in it, whereas SQL Server's bit turns every
            // nonzero value into 1.
            case "bit": return "smallint";
            case "decimal": case "numeric": case "dec": return args.Count == 2 ? $"numeric({a0},{args[1]})" : a0 != null ? $"numeric({a0},0)" : "numeric(18,0)";
            case "money": return "numeric(19,4)";
            case "smallmoney": return "numeric(10,4)";
            case "float": return a0 != null && int.TryParse(a0, out var p) && p <= 24 ? "real" : "double precision";
            case "real": return "real";
            // timestamp(3) keeps every millisecond. SQL Server's datetime rounds to steps of .000,
            // .003 and .007 seconds, and smalldatetime rounds to the minute.
            case "datetime": case "smalldatetime": return "timestamp(3)";
            case "datetime2": return a0 != null && int.TryParse(a0, out var q) ? $"timestamp({Math.Min(q, 6)})" : "timestamp(6)";
            case "datetimeoffset": return "timestamptz";
            case "date": return "date";
            case "time": return "time";
            case "uniqueidentifier": return "uuid";
            case "binary": case "varbinary": case "image": case "rowversion": case "timestamp": return "bytea";
            default: return Emit(n);
        }
    }

    // ----- expressions, level by level --------------------------------------------------------
    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase) {
        "nolock","readuncommitted","updlock","rowlock","holdlock","paglock","tablock","tablockx","readpast","xlock","nowait",
        "index","serializable","repeatableread","readcommitted","forceseek","forcescan","noexpand" };
    static bool IsHint(Node g) => g.Kind == K.Group && g.Kids.Count > 0 && g.Kids[0].Kind == K.Word && Hints.Contains(g.Kids[0].Text);

    static readonly Dictionary<string, string> Units = new(StringComparer.OrdinalIgnoreCase) {
        ["year"] = "year", ["yy"] = "year", ["yyyy"] = "year", ["quarter"] = "quarter", ["qq"] = "quarter", ["q"] = "quarter",
        ["month"] = "month", ["mm"] = "month", ["m"] = "month", ["dayofyear"] = "dayofyear", ["dy"] = "dayofyear", ["y"] = "dayofyear",
        ["day"] = "day", ["dd"] = "day", ["d"] = "day", ["week"] = "week", ["wk"] = "week", ["ww"] = "week",
        ["weekday"] = "weekday", ["dw"] = "weekday", ["w"] = "weekday", ["hour"] = "hour", ["hh"] = "hour",
        ["minute"] = "minute", ["mi"] = "minute", ["n"] = "minute", ["second"] = "second", ["ss"] = "second", ["s"] = "second",
        ["millisecond"] = "millisecond", ["ms"] = "millisecond", ["microsecond"] = "microsecond", ["mcs"] = "microsecond",
        ["iso_week"] = "iso_week", ["isowk"] = "iso_week", ["isoww"] = "iso_week" };

    static readonly Dictionary<int, string> Styles = new() {
        [1] = "MM/DD/YY", [101] = "MM/DD/YYYY", [2] = "YY.MM.DD", [102] = "YYYY.MM.DD", [3] = "DD/MM/YY", [103] = "DD/MM/YYYY",
        [4] = "DD.MM.YY", [104] = "DD.MM.YYYY", [5] = "DD-MM-YY", [105] = "DD-MM-YYYY", [10] = "MM-DD-YY", [110] = "MM-DD-YYYY",
        [11] = "YY/MM/DD", [111] = "YYYY/MM/DD", [12] = "YYMMDD", [112] = "YYYYMMDD", [8] = "HH24:MI:SS", [108] = "HH24:MI:SS",
        [14] = "HH24:MI:SS:MS", [114] = "HH24:MI:SS:MS", [20] = "YYYY-MM-DD HH24:MI:SS", [120] = "YYYY-MM-DD HH24:MI:SS",
        [21] = "YYYY-MM-DD HH24:MI:SS.MS", [121] = "YYYY-MM-DD HH24:MI:SS.MS", [23] = "YYYY-MM-DD", [24] = "HH24:MI:SS",
        [25] = "YYYY-MM-DD HH24:MI:SS.MS", [126] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS", [127] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS" };

    /// <summary>Translates the nodes of one nesting level (a statement, or the inside of parentheses).</summary>
    public static List<Node> Level(List<Node> src)
    {
        var s = StripDbo(src);
        // Table hints such as NOLOCK or UPDLOCK, and OPTION(...) query hints, are removed here.
        // None of the locking or plan effects that SQL Server gives them take place.
        for (int i = s.Count - 1; i >= 0; i--)
        {
            if (IsHint(s[i]) && i > 0 && s[i - 1].Is("WITH")) { s.RemoveRange(i - 1, 2); i--; }
            else if (IsHint(s[i]) && i > 0 && (s[i - 1].Kind is K.Word or K.QId)) s.RemoveAt(i);
            else if (s[i].Is("OPTION") && i + 1 < s.Count && s[i + 1].Kind == K.Group) s.RemoveRange(i, 2);
        }
        int forXml = s.FindIndex(x => x.Is("FOR"));
        if (forXml >= 0 && forXml + 1 < s.Count && s[forXml + 1].Is("XML")) return ForXml(s, forXml);
        FixSelectLists(s);
        var limit = ExtractTop(s);
        Recursive(s);
        NullOrder(s);
        // OFFSET x ROWS / FETCH NEXT x ROWS: PostgreSQL wants x parenthesised when it is an expression
        for (int i = 0; i < s.Count; i++)
            if (s[i].IsAny("OFFSET", "NEXT", "FIRST") && (s[i].Is("OFFSET") || (i > 0 && s[i - 1].Is("FETCH"))))
            {
                int e = s.FindIndex(i + 1, x => x.IsAny("ROW", "ROWS"));
                if (e > i + 2) { var g = Node.G(Range(s, i + 1, e)); s.RemoveRange(i + 1, e - i - 1); s.Insert(i + 1, g); }
            }
        var o = new List<Node>();
        for (int i = 0; i < s.Count; i++)
        {
            var n = s[i]; var next = i + 1 < s.Count ? s[i + 1] : null;
            if (n.Kind == K.Word && next?.Kind == K.Group && Function(s, ref i, o)) continue;
            if (n.Kind == K.Group && n.Kids.Count > 0 && n.Kids[0].Is("SELECT") && n.Kids.Any(x => x.Is("ORDER")) && !n.Kids.Any(x => x.IsAny("TOP", "OFFSET", "FOR")))
                throw new SqlError("The ORDER BY clause is invalid in views, inline functions, derived tables, subqueries, and common table expressions, unless TOP, OFFSET or FOR XML is also specified.", 1033, 15);
            if (n.Kind == K.Group)
            {
                o.Add(Node.G(Level(n.Kids), n.Sp));
                // The arguments of .value or .query on a FOR XML group are dropped here, both the
                // path and the target type. SQL Server evaluates them.
                if (i + 3 < s.Count && s[i + 1].Kind == K.Dot && s[i + 2].IsAny("value", "query") && s[i + 3].Kind == K.Group) i += 3; // FOR XML ... TYPE).value('.', ...)
                continue;
            }
            if (n.Kind == K.Word)
            {
                switch (n.Up)
                {
                    case "CURRENT_TIMESTAMP": o.Add(Node.R("getdate()")); continue;
                    case "CROSS" when next != null && next.Is("APPLY"): o.Add(Node.R("CROSS JOIN LATERAL")); i++; continue;
                    case "OUTER" when next != null && next.Is("APPLY"):
                        {
                            o.Add(Node.R("LEFT JOIN LATERAL")); i += 2;
                            int e = i; // the applied source, optional AS, alias
                            if (e + 1 < s.Count && s[e + 1].Kind == K.Group && s[e].Kind == K.Word) e++;
                            if (e + 1 < s.Count && s[e + 1].Is("AS")) e++;
                            if (e + 1 < s.Count && s[e + 1].IsIdent) e++;
                            o.AddRange(Level(Range(s, i, e + 1))); o.Add(Node.R("ON TRUE")); i = e; continue;
                        }
                    case "INTO" when next != null && next.Text.StartsWith('#') && !(i > 0 && s[i - 1].Is("INSERT")): o.Add(n); o.Add(Node.R("TEMP")); continue;
                }
            }
            o.Add(n);
        }
        if (limit != null) { o.Add(Node.R("LIMIT")); o.Add(limit); }
        return o;
    }

    /// <summary>SQL Server sorts NULL lowest, PostgreSQL highest: ORDER BY items get NULLS FIRST/LAST.</summary>
    static void NullOrder(List<Node> s)
    {
        for (int i = s.Count - 2; i >= 0; i--)
        {
            if (!s[i].Is("ORDER") || !s[i + 1].Is("BY")) continue;
            int e = s.FindIndex(i + 2, x => x.Kind == K.Semi || x.IsAny("OFFSET", "FETCH", "FOR", "OPTION", "LIMIT", "ROWS", "RANGE", "UNION", "EXCEPT", "INTERSECT"));
            if (e < 0) e = s.Count;
            var items = Parser.SplitCommas(s, i + 2, e);
            var o = new List<Node>();
            foreach (var it in items)
            {
                if (o.Count > 0) o.Add(Node.Comma());
                o.AddRange(it);
                if (it.Count > 0 && !it.Any(x => x.Is("NULLS"))) o.Add(Node.R(it[^1].Is("DESC") ? "NULLS LAST" : "NULLS FIRST"));
            }
            s.RemoveRange(i + 2, e - i - 2); s.InsertRange(i + 2, o);
        }
    }

    /// <summary>WITH cte AS (... cte ...): T-SQL needs no RECURSIVE keyword, PostgreSQL does.</summary>
    static void Recursive(List<Node> s)
    {
        if (s.Count < 3 || !s[0].Is("WITH") || s[1].Is("RECURSIVE")) return;
        static bool Uses(List<Node> ns, string name) => ns.Any(x => x.Kind == K.Group ? Uses(x.Kids, name) : (x.Kind is K.Word or K.QId) && Eq(x.Text, name));
        for (int i = 1; i + 1 < s.Count; i++)
        {
            if (!(s[i].Kind is K.Word or K.QId) || !(i == 1 || s[i - 1].Kind == K.Comma)) continue;
            int g = s[i + 1].Kind == K.Group && i + 2 < s.Count && s[i + 2].Is("AS") ? i + 3 : s[i + 1].Is("AS") ? i + 2 : -1;
            if (g > 0 && g < s.Count && s[g].Kind == K.Group && Uses(s[g].Kids, s[i].Text)) { s.Insert(1, Node.R("RECURSIVE")); return; }
        }
    }

    static void FixSelectLists(List<Node> s)
    {
        for (int sel = s.Count - 1; sel >= 0; sel--)
        {
            if (!s[sel].Is("SELECT")) continue;
            var items = SelectItems(s, sel, out _);
            for (int k = items.Count - 1; k >= 0; k--)
            {
                var (a, b) = items[k];
                ItemName(s, a, b, out int at, out bool eq);
                if (eq && s[a].Kind != K.Var)
                {
                    var alias = s[a].Kind == K.Str ? new Node(K.QId, s[a].Text) : s[a];
                    var expr = Range(s, a + 2, b);
                    s.RemoveRange(a, b - a);
                    s.InsertRange(a, expr.Append(Node.R("AS")).Append(alias));
                }
                else if (at >= 0)
                {
                    var al = s[at];
                    if (al.Kind == K.Str) s[at] = new Node(K.QId, al.Text);
                    if (!s[at - 1].Is("AS")) s.Insert(at, Node.R("AS"));
                }
            }
        }
    }

    static Node ExtractTop(List<Node> s)
    {
        Node limit = null;
        for (int i = 0; i < s.Count; i++)
        {
            if (!s[i].IsAny("SELECT", "UPDATE", "DELETE")) continue;
            int j = i + 1;
            if (j < s.Count && s[j].IsAny("DISTINCT", "ALL")) j++;
            if (j + 1 >= s.Count || !s[j].Is("TOP")) continue;
            var cnt = s[j + 1]; int e = j + 2; bool pct = false;
            if (e < s.Count && s[e].Is("PERCENT")) { pct = true; e++; }
            if (e + 1 < s.Count && s[e].Is("WITH") && s[e + 1].Is("TIES")) e += 2;
            s.RemoveRange(j, e - j);
            if (!pct && limit == null && s[i].Is("SELECT")) limit = cnt.Kind == K.Group ? Node.G(Level(cnt.Kids)) : cnt;
        }
        return limit;
    }

    /// <summary>(SELECT ',' + x FROM ... [ORDER BY ...] FOR XML PATH('')) -> (SELECT string_agg(...) FROM ...).</summary>
    static List<Node> ForXml(List<Node> s, int forIdx)
    {
        // Every FOR XML query becomes a string_agg concatenation of its select items with an empty
        // separator, whatever mode it names. In RAW, AUTO or PATH with a row name, SQL Server
        // wraps the items in XML elements, and in every mode it escapes characters such as < and
        // &.
        int sel = s.FindIndex(x => x.Is("SELECT"));
        if (sel < 0 || sel > forIdx) throw new SqlError("FOR XML is only supported in the FOR XML PATH('') string-building form.");
        bool distinct = sel + 1 < s.Count && s[sel + 1].Is("DISTINCT");
        var items = SelectItems(s, sel, out int listEnd);
        var expr = new List<Node>();
        foreach (var (a, b) in items)
        {
            ItemName(s, a, b, out int at, out bool _);
            int e = at >= 0 ? (s[at - 1].Is("AS") ? at - 1 : at) : b;
            if (expr.Count > 0) expr.Add(Node.R("||"));
            expr.Add(Node.R("COALESCE(CAST(")); expr.AddRange(Level(Range(s, a, e))); expr.Add(Node.R("AS text), '')"));
        }
        var rest = Range(s, listEnd, forIdx);
        int ord = rest.FindIndex(x => x.Is("ORDER"));
        var order = ord < 0 || distinct ? new List<Node>() : Level(Range(rest, ord, rest.Count));
        if (ord >= 0) rest = rest.Take(ord).ToList();
        var agg = new List<Node>();
        if (distinct) agg.Add(Node.R("DISTINCT"));
        agg.AddRange(expr); agg.Add(Node.Comma()); agg.Add(Node.S("")); agg.AddRange(order);
        var o = new List<Node> { Node.R("SELECT"), Node.R("string_agg"), Node.G(agg, false) };
        o.AddRange(Level(rest));
        return o;
    }

    /// <summary>Rewrites a call s[i](...) of a T-SQL function that PostgreSQL lacks or spells otherwise.</summary>
    static bool Function(List<Node> s, ref int i, List<Node> o)
    {
        var name = s[i].Low; var g = s[i + 1]; var args = Parser.SplitCommas(g.Kids); bool nameSp = s[i].Sp;
        List<Node> A(int k) => Level(args[k]);
        Node Call(string fn, List<Node> kids) { var n = Node.R(fn); n.Sp = nameSp; o.Add(n); o.Add(Node.G(kids, false)); return n; }
        List<Node> Join(params List<Node>[] parts) { var r = new List<Node>(); foreach (var p in parts) { if (r.Count > 0) r.Add(Node.Comma()); r.AddRange(p); } return r; }
        switch (name)
        {
            case "isnull":
                // ISNULL takes the type of its first argument: a bare number after a typed first argument goes in
                // untyped ('0'), so that ISNULL(max(varchar_col), 0) stays varchar as in T-SQL.
                if (args.Count == 2 && args[1].Count == 1 && args[1][0].Kind == K.Num
                    && !(args[0].Count == 1 && (args[0][0].Kind is K.Str or K.Raw or K.Num || args[0][0].Is("NULL"))))
                    Call("COALESCE", Join(A(0), new List<Node> { Node.S(args[1][0].Text) }));
                else Call("COALESCE", Level(g.Kids));
                break;
            case "count":
                {
                    var inner = new List<Node> { Node.R("count"), Node.G(Level(g.Kids), false) };
                    if (i + 3 < s.Count && s[i + 2].Is("OVER") && s[i + 3].Kind == K.Group)
                    { inner.Add(Node.R("OVER")); inner.Add(Node.G(Level(s[i + 3].Kids))); i += 2; }
                    inner.Add(Node.R("AS int"));
                    Call("CAST", inner); break;
                }
            case "count_big": Call("count", Level(g.Kids)); break;
            case "cast": case "try_cast":
                {
                    int asIdx = g.Kids.FindLastIndex(x => x.Is("AS"));
                    if (asIdx < 0) return false;
                    var type = MapCastType(Range(g.Kids, asIdx + 1, g.Kids.Count));
                    var kids = Level(Range(g.Kids, 0, asIdx)); kids.Add(Node.R("AS " + type));
                    Call("CAST", kids); break;
                }
            case "convert": case "try_convert":
                {
                    if (args.Count < 2) return false;
                    var type = MapCastType(args[0]); var x = A(1);
                    // A style missing from Styles is ignored here. So is any style when the target
                    // is neither a character nor a date type, although SQL Server also applies
                    // styles to float, money and binary conversions.
                    int style = args.Count > 2 && int.TryParse(Emit(args[2]).Trim('\'', ' '), out var st) ? st : 0;
                    var tn = args[0].FirstOrDefault()?.Low ?? "";
                    bool charT = tn.Contains("char") || tn.Contains("text");
                    bool dateT = tn.Contains("date") || tn == "time";
                    if (charT && Styles.TryGetValue(style, out var fmt))
                    {
                        var inner = new List<Node> { Node.R("to_char(CAST(") }; inner.AddRange(x); inner.Add(Node.R($"AS timestamp), '{fmt}') AS {type}"));
                        Call("CAST", inner);
                    }
                    else if (dateT && style is 1 or 101 or 3 or 103 or 4 or 104 or 5 or 105 or 10 or 110 && Styles.TryGetValue(style, out var dfmt))
                    {
                        var inner = new List<Node> { Node.R("to_timestamp(CAST(") }; inner.AddRange(x); inner.Add(Node.R($"AS text), '{dfmt}') AS {type}"));
                        Call("CAST", inner);
                    }
                    else { x.Add(Node.R("AS " + type)); Call("CAST", x); }
                    break;
                }
            case "dateadd": case "datediff": case "datediff_big": case "datepart": case "datename":
                {
                    if (args.Count < 2 || args[0].Count != 1) return false;
                    var u = args[0][0]; var unit = Units.TryGetValue(u.Text, out var uu) ? uu : u.Text.ToLowerInvariant();
                    var rest = new List<Node> { Node.S(unit) };
                    for (int k = 1; k < args.Count; k++) { rest.Add(Node.Comma()); rest.AddRange(A(k)); }
                    Call(name == "datediff_big" ? "datediff" : name, rest); break;
                }
            case "iif":
                {
                    if (args.Count != 3) return false;
                    var c = new List<Node> { Node.R("CASE WHEN") }; c.AddRange(A(0)); c.Add(Node.R("THEN")); c.AddRange(A(1));
                    c.Add(Node.R("ELSE")); c.AddRange(A(2)); c.Add(Node.R("END"));
                    o.Add(Node.G(c)); break;
                }
            case "char": case "nchar": Call("chr", Level(g.Kids)); break;
            case "datalength": Call("octet_length", Level(g.Kids)); break;
            // LOG(x, base) in T-SQL takes the base second, while PostgreSQL's log takes it first,
            // hence the swapped arguments.
            case "log": if (args.Count == 1) Call("ln", A(0)); else Call("log", Join(A(1), A(0))); break;
            case "log10": Call("log", Level(g.Kids)); break;
            case "atn2": Call("atan2", Level(g.Kids)); break;
            // RAND's seed argument is ignored here. SQL Server's RAND(seed) restarts a repeatable
            // sequence, while random() takes no argument.
            case "rand": Call("random", new List<Node>()); break;
            // DB_NAME and the user name functions give the current database or user whatever id is
            // passed. SQL Server looks up the id it is given.
            case "db_name": o.Add(Node.R("current_database()")); break;
            case "user_name": case "suser_name": case "suser_sname": o.Add(Node.R("current_user")); break;
            case "format":
                {
                    // FORMAT maps only date pattern letters and always casts the value to
                    // timestamp. SQL Server also formats numbers, for example with 'N2', and
                    // honours the optional culture argument, which is ignored here.
                    if (args.Count < 2 || args[1].Count != 1 || args[1][0].Kind != K.Str) return false;
                    var f = args[1][0].Text;
                    var pg = f.Replace("yyyy", "YYYY").Replace("yy", "YY").Replace("MM", "MM").Replace("dd", "DD").Replace("HH", "HH24")
                              .Replace("hh", "HH12").Replace("mm", "MI").Replace("ss", "SS").Replace("fff", "MS");
                    var x = new List<Node> { Node.R("CAST(") }; x.AddRange(A(0)); x.Add(Node.R("AS timestamp)"));
                    Call("to_char", Join(x, new List<Node> { Node.S(pg) })); break;
                }
            case "string_agg":
                {
                    var kids = Level(g.Kids);
                    if (i + 4 < s.Count && s[i + 2].Is("WITHIN") && s[i + 3].Is("GROUP") && s[i + 4].Kind == K.Group)
                    { kids.AddRange(Level(s[i + 4].Kids)); i += 3; }
                    Call("string_agg", kids); break;
                }
            default: return false;
        }
        i++;
        return true;
    }

    /// <summary>Target type of CAST/CONVERT: as MapType, but bit becomes boolean and text types keep no length.</summary>
    static string MapCastType(List<Node> n)
    {
        var name = n.FirstOrDefault(x => x.Kind is K.Word or K.QId)?.Low;
        if (name == "bit") return "boolean";
        if (name is "varchar" or "nvarchar" && !n.Any(x => x.Kind == K.Group)) return "varchar";
        return MapType(n);
    }
}
