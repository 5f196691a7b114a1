// Stand-in for SQL Server: no SQL Server can be had on this machine, so this program speaks TDS to
// SQL Server clients and runs their T-SQL on PostgreSQL. This file: the TDS 7.4 wire protocol —
// packets, the tokens the server sends, and decoding of the values of RPC parameters (MS-TDS).
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// TdsReader joins packets into one message payload, reading until a header sets the end-of-message
/// bit, and keeps the first header's type and status. Payload is a cursor over that payload:
/// TypedValue reads one RPC parameter's type info and value and returns it as a literal text Value,
/// along with the column kind it would come back as. TdsWriter frames tokens into response packets;
/// Token builds each body in a nested writer first so that the body's length can be written ahead
/// of it. Done holds back a DONE token, and the next token sends it with DONE_MORE set. EndMessage
/// must close every reply, because it writes the last DONE without DONE_MORE, sends the
/// end-of-message packet and resets the packet id.
/// </summary>
static class Tds
{
    public const byte SqlBatch = 1, Rpc = 3, TabularResult = 4, Attention = 6, TransMgr = 14, Login7 = 16, PreLogin = 18;
    public const ushort DoneFinal = 0, DoneMore = 1, DoneError = 2, DoneCount = 0x10, DoneAttn = 0x20;
    public const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
    public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;
    // Chinese_PRC_CI_AS (LCID 0x0804, code page 936): varchar parameters from the client arrive in GBK.
    public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
}

/// <summary>Reads whole TDS messages (all packets up to EOM) from the client.</summary>
sealed class TdsReader
{
    readonly Stream s;
    public TdsReader(Stream s) { this.s = s; }

    public bool ReadMessage(out byte type, out byte status, out byte[] payload)
    {
        type = status = 0; payload = null;
        var ms = new MemoryStream(); var hdr = new byte[8]; bool first = true;
        while (true)
        {
            if (!Fill(hdr, 8)) return false;
            int len = BinaryPrimitives.ReadUInt16BigEndian(hdr.AsSpan(2));
            if (first) { type = hdr[0]; status = hdr[1]; first = false; }
            var body = new byte[Math.Max(0, len - 8)];
            if (!Fill(body, body.Length)) return false;
            ms.Write(body);
            if ((hdr[1] & 1) != 0) break;
        }
        payload = ms.ToArray();
        return true;
    }

    bool Fill(byte[] b, int n)
    {
        int got = 0;
        while (got < n) { int r = s.Read(b, got, n - got); if (r <= 0) return false; got += r; }
        return true;
    }
}

/// <summary>Cursor over a message payload (little-endian as TDS is, except where noted).</summary>
sealed class Payload
{
    public readonly byte[] B; public int P;
    public Payload(byte[] b, int p = 0) { B = b; P = p; }
    public bool More => P < B.Length;
    public byte U8() => B[P++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(B.AsSpan(P)); P += 2; return v; }
    public uint U32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(B.AsSpan(P)); P += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(B.AsSpan(P)); P += 8; return v; }
    public byte[] Bytes(int n) { var r = B.AsSpan(P, n).ToArray(); P += n; return r; }
    public string Ucs2(int chars) { var r = Encoding.Unicode.GetString(B, P, chars * 2); P += chars * 2; return r; }
    public string BVarChar() => Ucs2(U8());
    public void SkipAllHeaders() { int total = (int)BinaryPrimitives.ReadUInt32LittleEndian(B.AsSpan(P)); P += total; }

    /// <summary>Reads TYPE_INFO and a value of an RPC parameter. Returns the value as a literal, and the
    /// parameter's type as the column kind it would come back as (for OUTPUT parameters).</summary>
    public Value TypedValue(out ColKind kind, out byte scale)
    {
        byte t = U8(); kind = ColKind.NVar; scale = 0;
        switch (t)
        {
            case 0x1F: return Value.Null;
            case 0x30: kind = ColKind.Int4; return Num(U8());
            case 0x32: kind = ColKind.Bit; return Value.Of(Value.T.Bool, U8() != 0 ? "1" : "0");
            case 0x34: kind = ColKind.Int4; return Num((short)U16());
            case 0x38: kind = ColKind.Int4; return Num((int)U32());
            case 0x7F: kind = ColKind.Int8; return Num((long)U64());
            case 0x3B: kind = ColKind.Float; return Num(BitConverter.Int32BitsToSingle((int)U32()));
            case 0x3E: kind = ColKind.Float; return Num(BitConverter.Int64BitsToDouble((long)U64()));
            case 0x3C: kind = ColKind.Dec; scale = 4; return Money(8);
            case 0x7A: kind = ColKind.Dec; scale = 4; return Money(4);
            case 0x3D: kind = ColKind.DateTime; return Date(DateTimeVal(8));
            case 0x3A: kind = ColKind.DateTime; return Date(DateTimeVal(4));
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                {
                    U8(); int len = U8();
                    kind = t switch { 0x68 => ColKind.Bit, 0x6D => ColKind.Float, 0x6E => ColKind.Dec, 0x6F => ColKind.DateTime, _ => ColKind.Int4 };
                    if (t == 0x6E) scale = 4;
                    if (len == 0) return Value.Null;
                    switch (t)
                    {
                        case 0x26: if (len == 8) kind = ColKind.Int8; return len switch { 1 => Num(U8()), 2 => Num((short)U16()), 4 => Num((int)U32()), _ => Num((long)U64()) };
                        case 0x68: return Value.Of(Value.T.Bool, U8() != 0 ? "1" : "0");
                        case 0x6D: return len == 4 ? Num(BitConverter.Int32BitsToSingle((int)U32())) : Num(BitConverter.Int64BitsToDouble((long)U64()));
                        case 0x6E: return Money(len);
                        default: return Date(DateTimeVal(len));
                    }
                }
            case 0x37: case 0x3F: case 0x6A: case 0x6C:
                {
                    U8(); U8(); scale = U8(); kind = ColKind.Dec; int len = U8();
                    if (len == 0) return Value.Null;
                    bool pos = U8() == 1; var mag = new BigInteger(Bytes(len - 1), isUnsigned: true);
                    var str = mag.ToString().PadLeft(scale + 1, '0');
                    if (scale > 0) str = str[..^scale] + "." + str[^scale..];
                    return Value.Of(Value.T.Num, (pos ? "" : "-") + str);
                }
            case 0x24: { U8(); int len = U8(); kind = ColKind.NVar; return len == 0 ? Value.Null : Value.Of(Value.T.Str, new Guid(Bytes(16)).ToString()); }
            case 0x28: { kind = ColKind.DateTime; int len = U8(); return len == 0 ? Value.Null : Date(new DateTime(1, 1, 1).AddDays(U24())); }
            case 0x29: case 0x2A: case 0x2B:
                {
                    scale = U8(); int len = U8(); kind = ColKind.DateTime;
                    if (len == 0) return Value.Null;
                    int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    var tb = Bytes(tlen); ulong ticks = 0; for (int k = tlen - 1; k >= 0; k--) ticks = ticks << 8 | tb[k];
                    var tod = TimeSpan.FromTicks((long)ticks * (long)Math.Pow(10, 7 - scale));
                    if (t == 0x29) { kind = ColKind.NVar; return Value.Of(Value.T.Str, tod.ToString(@"hh\:mm\:ss\.fffffff")); }
                    var d = new DateTime(1, 1, 1).AddDays(U24()) + tod;
                    if (t == 0x2A) return Date(d);
                    short off = (short)U16();
                    return Value.Of(Value.T.Date, d.AddMinutes(off).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + (off < 0 ? "-" : "+") + TimeSpan.FromMinutes(Math.Abs(off)).ToString(@"hh\:mm"));
                }
            case 0x25: case 0x2D: case 0x27: case 0x2F:
                {
                    U8(); int len = U8(); bool bin = t is 0x25 or 0x2D;
                    if (len == 0xFF) return Value.Null;
                    var b = Bytes(len);
                    return bin ? Value.Of(Value.T.Bin, Convert.ToHexString(b)) : Value.Of(Value.T.Str, Encoding.Latin1.GetString(b));
                }
            case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                {
                    int max = U16(); byte[] coll = t is 0xA5 or 0xAD ? null : Bytes(5);
                    byte[] data;
                    if (max == 0xFFFF) data = Plp();
                    else { int len = U16(); data = len == 0xFFFF ? null : Bytes(len); }
                    if (data == null) return Value.Null;
                    if (coll == null) { kind = ColKind.BinMax; return Value.Of(Value.T.Bin, Convert.ToHexString(data)); }
                    return Value.Of(Value.T.Str, t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(data) : CodePage(coll).GetString(data));
                }
            case 0x23: case 0x63: case 0x22:
                {
                    U32(); byte[] coll = t == 0x22 ? null : Bytes(5);
                    uint len = U32(); if (len == 0xFFFFFFFF) return Value.Null;
                    var data = Bytes((int)len);
                    if (t == 0x22) { kind = ColKind.BinMax; return Value.Of(Value.T.Bin, Convert.ToHexString(data)); }
                    return Value.Of(Value.T.Str, t == 0x63 ? Encoding.Unicode.GetString(data) : CodePage(coll).GetString(data));
                }
            case 0xF1:
                {
                    if (U8() != 0) { BVarChar(); BVarChar(); Ucs2(U16()); }
                    var data = Plp(); return data == null ? Value.Null : Value.Of(Value.T.Str, Encoding.Unicode.GetString(data));
                }
            // Any type not listed above, such as sql_variant or a table-valued parameter, raises
            // an error here, whereas SQL Server accepts both as RPC parameters.
            default: throw new SqlError($"The stand-in cannot decode parameters of TDS type 0x{t:X2}.");
        }
    }

    int U24() { int v = B[P] | B[P + 1] << 8 | B[P + 2] << 16; P += 3; return v; }
    static Value Num(object o) => Value.Of(Value.T.Num, Convert.ToString(o, CultureInfo.InvariantCulture));
    static Value Date(DateTime d) => Value.Of(Value.T.Date, d.ToString(d.Ticks % 10000 == 0 ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture));
    Value Money(int len)
    {
        long v = len == 4 ? (int)U32() : ((long)(int)U32() << 32) | U32();
        return Num(v / 10000m);
    }
    DateTime DateTimeVal(int len)
    {
        if (len == 4) { int days = U16(), mins = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
        int d = (int)U32(); uint ticks = U32();
        return new DateTime(1900, 1, 1).AddDays(d).AddTicks((long)Math.Round(ticks * 10000000m / 300m));
    }
    byte[] Plp()
    {
        ulong total = U64(); if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true) { uint n = U32(); if (n == 0) break; ms.Write(B, P, (int)n); P += (int)n; }
        return ms.ToArray();
    }
    static Encoding CodePage(byte[] coll)
    {
        int lcid = coll[0] | coll[1] << 8 | (coll[2] & 0x0F) << 16;
        // Only these LCIDs get their own code page and every other collation falls back to 1252,
        // whereas SQL Server decodes with the collation's own code page, for example 1251 for
        // Cyrillic_General.
        int cp = lcid switch { 0x0804 or 0x1004 => 936, 0x0404 or 0x0C04 or 0x1404 => 950, 0x0411 => 932, 0x0412 => 949, _ => 1252 };
        try { return Encoding.GetEncoding(cp); } catch { return Encoding.Latin1; }
    }
}

enum ColKind { Int4, Int8, Bit, Float, Dec, DateTime, DateTime2, NVar, NVarMax, BinMax }

sealed class Column { public string Name; public ColKind Kind; public byte Scale; }

/// <summary>Writes server tokens into packets of the negotiated size. The DONE token of the last
/// statement is held back, so the last one of a reply can go out without DONE_MORE.</summary>
sealed class TdsWriter
{
    readonly Stream s; byte[] buf; int pos = 8; byte packetId = 1;
    (byte Tok, ushort Status, ushort Cmd, long Count)? pending;
    public int PacketSize { get => buf.Length; set { Flush(false); buf = new byte[Math.Clamp(value, 512, 32767)]; pos = 8; } }
    public TdsWriter(Stream s) { this.s = s; buf = new byte[4096]; }

    void Put(ReadOnlySpan<byte> b)
    {
        while (b.Length > 0)
        {
            if (pos == buf.Length) Packet(false);
            int n = Math.Min(b.Length, buf.Length - pos);
            b[..n].CopyTo(buf.AsSpan(pos)); pos += n; b = b[n..];
        }
    }
    void Packet(bool eom)
    {
        buf[0] = Tds.TabularResult; buf[1] = (byte)(eom ? 1 : 0);
        BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(2), (ushort)pos);
        buf[4] = 0; buf[5] = 0x34; buf[6] = packetId++; buf[7] = 0;
        s.Write(buf, 0, pos); pos = 8;
    }
    void Flush(bool eom) { if (pos > 8 || eom) Packet(eom); }

    public void U8(byte v) { Span<byte> b = stackalloc byte[1]; b[0] = v; Put(b); }
    public void U16(ushort v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, v); Put(b); }
    public void U32(uint v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(b, v); Put(b); }
    public void U64(ulong v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteUInt64LittleEndian(b, v); Put(b); }
    public void Raw(byte[] b) => Put(b);
    void BVarChar(string v) { v ??= ""; if (v.Length > 255) v = v[..255]; U8((byte)v.Length); Put(Encoding.Unicode.GetBytes(v)); }
    void USVarChar(string v) { v ??= ""; if (v.Length > 32000) v = v[..32000]; U16((ushort)v.Length); Put(Encoding.Unicode.GetBytes(v)); }

    /// <summary>Writes a token of the given body, with its 2-byte length.</summary>
    void Token(byte tok, Action<TdsWriter> body)
    {
        var ms = new MemoryStream(); var w = new TdsWriter(ms) { buf = new byte[1 << 16] };
        body(w);
        var data = w.buf.AsSpan(8, w.pos - 8).ToArray();
        Release(); U8(tok); U16((ushort)data.Length); Put(data);
    }

    public void EnvChange(byte type, string nv, string ov) => Token(0xE3, w => { w.U8(type); w.BVarChar(nv); w.BVarChar(ov); });
    public void EnvChangeBin(byte type, byte[] nv, byte[] ov) => Token(0xE3, w =>
    { w.U8(type); w.U8((byte)(nv?.Length ?? 0)); if (nv != null) w.Put(nv); w.U8((byte)(ov?.Length ?? 0)); if (ov != null) w.Put(ov); });

    public void LoginAck() => Token(0xAD, w =>
    {
        // The acknowledgement always claims TDS 7.4 and one fixed server version, whatever the
        // client asked for, whereas SQL Server reports its real version and can agree on an older
        // TDS version.
        w.U8(1); w.Put(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        w.BVarChar("Microsoft SQL Server"); w.Put(new byte[] { 16, 0, 0x07, 0xD0 });
    });

    public void Message(bool error, int number, byte state, byte cls, string msg, string proc = "", int line = 1) =>
        Token(error ? (byte)0xAA : (byte)0xAB, w =>
        {
            w.U32((uint)number); w.U8(state); w.U8(cls); w.USVarChar(msg);
            // Every message carries this one fixed server name, whereas SQL Server sends its own
            // instance name.
            w.BVarChar("SQLSERVER-STANDIN"); w.BVarChar(proc); w.U32((uint)line);
        });

    public void ReturnStatus(int v) { Release(); U8(0x79); U32((uint)v); }

    /// <summary>Holds back a DONE/DONEINPROC/DONEPROC until the next token shows whether more follows.</summary>
    public void Done(byte tok, ushort status, ushort cmd, long count) { Release(); pending = (tok, status, cmd, count); }
    public bool HasPending => pending != null;
    public void MarkPendingError() { if (pending is { } p) pending = (p.Tok, (ushort)(p.Status | Tds.DoneError), p.Cmd, p.Count); }

    void Release()
    {
        if (pending is not { } p) return;
        pending = null; WriteDone(p.Tok, (ushort)(p.Status | Tds.DoneMore), p.Cmd, p.Count);
    }
    void WriteDone(byte tok, ushort status, ushort cmd, long count) { U8(tok); U16(status); U16(cmd); U64((ulong)count); }

    /// <summary>Ends the reply: the held-back DONE goes out as the final one (or a plain DONE).</summary>
    public void EndMessage(ushort extraStatus = 0)
    {
        if (pending is { } p) { pending = null; WriteDone(p.Tok, (ushort)((p.Status & ~Tds.DoneMore) | extraStatus), p.Cmd, p.Count); }
        else WriteDone(Tds.TokDone, extraStatus, 0, 0);
        Flush(true); s.Flush(); packetId = 1;
    }

    public void PreLoginResponse()
    {
        var b = new List<byte>();
        (byte tok, byte[] data)[] opts = { (0, new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[4]), (4, new byte[] { 0 }) };
        int off = opts.Length * 5 + 1;
        foreach (var (tok, data) in opts) { b.Add(tok); b.Add((byte)(off >> 8)); b.Add((byte)off); b.Add(0); b.Add((byte)data.Length); off += data.Length; }
        b.Add(0xFF);
        foreach (var (_, data) in opts) b.AddRange(data);
        Put(b.ToArray()); Flush(true); s.Flush(); packetId = 1;
    }

    // ----- result sets ---------------------------------------------------------------------------
    public void ColMetadata(Column[] cols) { Release(); U8(0x81); U16((ushort)cols.Length); foreach (var c in cols) { U32(0); U16(1); TypeInfo(c); BVarChar(c.Name); } }

    public void TypeInfo(Column c)
    {
        switch (c.Kind)
        {
            case ColKind.Int4: U8(0x26); U8(4); break;
            case ColKind.Int8: U8(0x26); U8(8); break;
            case ColKind.Bit: U8(0x68); U8(1); break;
            case ColKind.Float: U8(0x6D); U8(8); break;
            // Decimal columns always declare precision 38, whereas SQL Server sends the precision
            // of the column itself.
            case ColKind.Dec: U8(0x6A); U8(17); U8(38); U8(c.Scale); break;
            case ColKind.DateTime: U8(0x6F); U8(8); break;
            case ColKind.DateTime2: U8(0x2A); U8(7); break;
            // Every nvarchar column carries the single collation from Tds.Collation, whereas SQL
            // Server sends each column's own collation.
            case ColKind.NVar: U8(0xE7); U16(8000); Put(Tds.Collation); break;
            case ColKind.NVarMax: U8(0xE7); U16(0xFFFF); Put(Tds.Collation); break;
            case ColKind.BinMax: U8(0xA5); U16(0xFFFF); break;
        }
    }

    public void Row(Column[] cols, object[] row) { Release(); U8(0xD1); for (int i = 0; i < cols.Length; i++) Value(cols[i], row[i]); }

    public void Value(Column c, object v)
    {
        bool nul = v == null;
        switch (c.Kind)
        {
            case ColKind.Int4: if (nul) U8(0); else { U8(4); U32((uint)Convert.ToInt32(v)); } break;
            case ColKind.Int8: if (nul) U8(0); else { U8(8); U64((ulong)Convert.ToInt64(v)); } break;
            case ColKind.Bit: if (nul) U8(0); else { U8(1); U8(v is bool b ? (byte)(b ? 1 : 0) : (byte)(Convert.ToInt64(v) != 0 ? 1 : 0)); } break;
            case ColKind.Float: if (nul) U8(0); else { U8(8); U64((ulong)BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); } break;
            case ColKind.Dec:
                if (nul) { U8(0); break; }
                {
                    var d = Convert.ToDecimal(v); var bits = decimal.GetBits(d);
                    int sc = (bits[3] >> 16) & 0xFF;
                    var mag = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                    if (c.Scale > sc) mag *= BigInteger.Pow(10, c.Scale - sc); else if (c.Scale < sc) mag /= BigInteger.Pow(10, sc - c.Scale);
                    var bytes = new byte[16]; mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                    U8(17); U8((byte)(d < 0 ? 0 : 1)); Put(bytes);
                }
                break;
            case ColKind.DateTime:
                if (nul) { U8(0); break; }
                {
                    var d = (DateTime)v; var days = (d.Date - new DateTime(1900, 1, 1)).Days;
                    var ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300m / 10000000m);
                    if (ticks >= 25920000) { days++; ticks -= 25920000; }
                    U8(8); U32((uint)days); U32((uint)ticks);
                }
                break;
            case ColKind.DateTime2:
                if (nul) { U8(0); break; }
                {
                    var d = (DateTime)v; U8(8);
                    long t = d.TimeOfDay.Ticks; for (int k = 0; k < 5; k++) { U8((byte)t); t >>= 8; }
                    int days = (d.Date - DateTime.MinValue).Days; U8((byte)days); U8((byte)(days >> 8)); U8((byte)(days >> 16));
                }
                break;
            case ColKind.NVar:
                if (nul) { U16(0xFFFF); break; }
                { var b = Encoding.Unicode.GetBytes((string)v); U16((ushort)b.Length); Put(b); }
                break;
            case ColKind.NVarMax: case ColKind.BinMax:
                if (nul) { U64(ulong.MaxValue); break; }
                {
                    var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                    U64((ulong)b.Length);
                    for (int o = 0; o < b.Length; o += 8000) { int n = Math.Min(8000, b.Length - o); U32((uint)n); Put(b.AsSpan(o, n)); }
                    U32(0);
                }
                break;
        }
    }

    /// <summary>RETURNVALUE token for an OUTPUT parameter.</summary>
    public void ReturnValue(ushort ordinal, string name, Column c, object v)
    {
        // The output parameter is sent with status 1, user type 0 and flags 1, whatever its
        // declaration was; SQL Server fills these in from the parameter itself.
        Release(); U8(0xAC); U16(ordinal); BVarChar(name); U8(1); U32(0); U16(1);
        TypeInfo(c); Value(c, v);
    }
}
