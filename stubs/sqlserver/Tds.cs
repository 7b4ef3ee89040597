// Stand-in for Microsoft SQL Server, speaking TDS and handing the work to PostgreSQL: TDS 7.4 packets, tokens and parameter values.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

enum CK { Int, Dec, Flt, DT, Bit, Bin, Str }

class Col
{
    public string Name; public CK Kind; public int Size; public int Scale; public bool Max;

    public static Col For(string name, Type t, List<object[]> rows, int i)
    {
        // Column names go out upper-cased, unlike SQL Server, which returns them as written.
        var c = new Col { Name = name == "?column?" ? "" : name.ToUpperInvariant(), Kind = CK.Str };
        var vals = rows.Select(r => r[i]).Where(v => v is not DBNull).ToList();
        if (t == typeof(int)) (c.Kind, c.Size) = (CK.Int, 4);
        else if (t == typeof(short)) (c.Kind, c.Size) = (CK.Int, 2);
        // bigint values that fit go out as int, as SQL Server's COUNT and SUM of int do.
        else if (t == typeof(long)) (c.Kind, c.Size) = (CK.Int, vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? 4 : 8);
        else if (t == typeof(decimal)) { c.Kind = CK.Dec; c.Scale = vals.Select(v => (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max(); }
        else if (t == typeof(double)) (c.Kind, c.Size) = (CK.Flt, 8);
        else if (t == typeof(float)) (c.Kind, c.Size) = (CK.Flt, 4);
        else if (t == typeof(DateTime) || t == typeof(DateOnly)) c.Kind = CK.DT; // date columns come from Npgsql as DateOnly
        else if (t == typeof(bool)) c.Kind = CK.Bit;
        else if (t == typeof(byte[])) { c.Kind = CK.Bin; c.Max = vals.Any(v => ((byte[])v).Length > 8000); }
        else c.Max = vals.Any(v => Tds.Str(v).Length > 4000);
        return c;
    }
}

// Tokens of one answer, sent as packets of the negotiated size.
class Tds
{
    readonly MemoryStream m = new();
    int lastDone = -1;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    public void B(int v) => m.WriteByte((byte)v);
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Bytes(byte[] b) => m.Write(b);
    void Utf16(string s) => Bytes(Encoding.Unicode.GetBytes(s));
    void BVar(string s) { B(s.Length); Utf16(s); }
    void UsVar(string s) { U16(s.Length); Utf16(s); }
    int Start() { U16(0); return (int)m.Position; }
    void End(int at)
    {
        int len = (int)m.Position - at;
        var b = m.GetBuffer();
        b[at - 2] = (byte)len; b[at - 1] = (byte)(len >> 8);
    }
    public static string Str(object v) => v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture);

    // DONE (0xFD), DONEPROC (0xFE), DONEINPROC (0xFF); every one says MORE until Finish clears the last.
    public void Done(int token, int status, int cmd, long count)
    {
        B(token); lastDone = (int)m.Position; U16(status | 1); U16(cmd); I64(count);
    }

    public byte[] Finish()
    {
        if (lastDone < 0) Done(0xFD, 0, 0, 0);
        m.GetBuffer()[lastDone] &= 0xFE;
        return m.ToArray();
    }

    public void Error(string msg, int number = 50000)
    {
        B(0xAA); int at = Start();
        I32(number); B(1); B(16); UsVar(msg.Length > 4000 ? msg[..4000] : msg); BVar("SQLSTANDIN"); BVar(""); I32(1);
        End(at);
    }

    public void EnvChange(int type, string nv, string ov) { B(0xE3); int at = Start(); B(type); BVar(nv); BVar(ov); End(at); }
    public void EnvChange(int type, byte[] nv, byte[] ov) { B(0xE3); int at = Start(); B(type); B(nv.Length); Bytes(nv); B(ov.Length); Bytes(ov); End(at); }
    public void ReturnStatus(int v) { B(0x79); I32(v); }

    public void Login(string db, int packetSize)
    {
        EnvChange(1, db, "master");
        EnvChange(7, Collation, Array.Empty<byte>());
        EnvChange(2, "us_english", "");
        B(0xAD); int at = Start();
        B(1); Bytes(new byte[] { 0x74, 0, 0, 4 }); BVar("Microsoft SQL Server"); Bytes(new byte[] { 12, 0, 0x07, 0xD0 });
        End(at);
        EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
        Done(0xFD, 0, 0, 0);
    }

    public static byte[] Prelogin()
    {
        // Encryption is always answered as not supported, so no TLS is set up, unlike SQL Server,
        // which can encrypt the connection.
        var opts = new (byte Tok, byte[] Data)[]
        {
            (0, new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }), // version
            (1, new byte[] { 2 }),                       // encryption: not supported
            (2, new byte[] { 0 }),                       // instance
            (3, Array.Empty<byte>()),                    // thread id
            (4, new byte[] { 0 }),                       // MARS off
        };
        var t = new Tds();
        int off = opts.Length * 5 + 1;
        foreach (var (tok, data) in opts) { t.B(tok); t.B(off >> 8); t.B(off); t.B(data.Length >> 8); t.B(data.Length); off += data.Length; }
        t.B(0xFF);
        foreach (var (_, data) in opts) t.Bytes(data);
        return t.m.ToArray();
    }

    public void ColMeta(Col[] cols)
    {
        B(0x81); U16(cols.Length);
        foreach (var c in cols)
        {
            I32(0); U16(1);
            switch (c.Kind)
            {
                case CK.Int: B(0x26); B(c.Size); break;
                // Every decimal column is described with precision 38 and the largest scale among
                // its values, where SQL Server reports the declared precision and scale.
                case CK.Dec: B(0x6A); B(17); B(38); B(c.Scale); break;
                case CK.Flt: B(0x6D); B(c.Size); break;
                // Date values and timestamps all go out as datetime, with its 1/300-second steps,
                // where SQL Server sends date and datetime2 columns as their own types.
                case CK.DT: B(0x6F); B(8); break;
                case CK.Bit: B(0x68); B(1); break;
                case CK.Bin: B(0xA5); U16(c.Max ? 0xFFFF : 8000); break;
                // Every text column is described as nvarchar with one fixed collation, where SQL
                // Server reports each column's own type and collation.
                default: B(0xE7); U16(c.Max ? 0xFFFF : 8000); Bytes(Collation); break;
            }
            BVar(c.Name);
        }
    }

    public void Row(Col[] cols, object[] vals)
    {
        B(0xD1);
        for (int i = 0; i < cols.Length; i++)
        {
            var c = cols[i]; var v = vals[i];
            if (v is DBNull || v == null)
            {
                if (c.Kind is CK.Bin or CK.Str) { if (c.Max) I64(-1); else U16(0xFFFF); }
                else B(0);
                continue;
            }
            switch (c.Kind)
            {
                case CK.Int:
                    B(c.Size);
                    if (c.Size == 2) U16(Convert.ToInt16(v)); else if (c.Size == 4) I32(Convert.ToInt32(v)); else I64(Convert.ToInt64(v));
                    break;
                case CK.Dec:
                    {
                        var d = (decimal)v;
                        var bits = decimal.GetBits(d);
                        int sc = (bits[3] >> 16) & 0xFF;
                        var u = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
                        u = sc <= c.Scale ? u * BigInteger.Pow(10, c.Scale - sc) : u / BigInteger.Pow(10, sc - c.Scale);
                        var mag = new byte[16];
                        u.ToByteArray(true, false).CopyTo(mag, 0);
                        B(17); B(d < 0 ? 0 : 1); Bytes(mag);
                        break;
                    }
                case CK.Flt:
                    B(c.Size);
                    Bytes(c.Size == 8 ? BitConverter.GetBytes(Convert.ToDouble(v)) : BitConverter.GetBytes(Convert.ToSingle(v)));
                    break;
                case CK.DT:
                    {
                        var dt = v is DateOnly d0 ? d0.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                        int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        B(8); I32(days); I32((int)ticks);
                        break;
                    }
                case CK.Bit: B(1); B((bool)v ? 1 : 0); break;
                default:
                    {
                        var b = v as byte[] ?? Encoding.Unicode.GetBytes(Str(v));
                        if (c.Max) { I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0); }
                        else { U16(b.Length); Bytes(b); }
                        break;
                    }
            }
        }
    }

    // A client message: type, status of its first packet, and the payload of all its packets.
    public static (int Type, int Status, byte[] Data) Read(Stream s)
    {
        var data = new MemoryStream();
        var h = new byte[8];
        int type = -1, status = 0;
        while (true)
        {
            if (!Fill(s, h)) return (-1, 0, null);
            if (type < 0) { type = h[0]; status = h[1]; }
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(s, body)) return (-1, 0, null);
            data.Write(body);
            if ((h[1] & 1) != 0) return (type, status, data.ToArray());
        }
    }

    static bool Fill(Stream s, byte[] b)
    {
        for (int o = 0; o < b.Length;)
        {
            int n = s.Read(b, o, b.Length - o);
            if (n <= 0) return false;
            o += n;
        }
        return true;
    }

    public static void Send(Stream s, byte[] data, int packetSize)
    {
        int off = 0, id = 1;
        do
        {
            int n = Math.Min(packetSize - 8, data.Length - off);
            bool last = off + n >= data.Length;
            // Every packet header carries the same SPID, where SQL Server puts each session's own.
            s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x34, (byte)id++, 0 });
            s.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

// Reads a client payload: RPC names and typed parameter values.
class Rd
{
    readonly byte[] b; public int P;
    public Rd(byte[] data, int p) { b = data; P = p; }
    public bool More => P < b.Length;
    public int U8() => b[P++];
    public int U16() { int v = b[P] | b[P + 1] << 8; P += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(b, P); P += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(b, P); P += 8; return v; }
    public byte[] Take(int n) { var r = b[P..(P + n)]; P += n; return r; }
    public string Utf16(int bytes) => Encoding.Unicode.GetString(Take(bytes));
    public string BVar() => Utf16(U8() * 2);

    static readonly DateTime Base = new(1900, 1, 1);

    long UInt(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)U8() << (8 * i); return v; }

    byte[] Plp()
    {
        if (I64() == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Take(n));
        return ms.ToArray();
    }

    object Fixed(int type, int n) => type switch
    {
        0x30 or 0x34 or 0x38 or 0x7F or 0x26 => n switch { 1 => (long)U8(), 2 => (long)(short)U16(), 4 => (long)I32(), _ => I64() },
        0x32 or 0x68 => U8() != 0,
        0x3B or 0x3E or 0x6D => n == 4 ? (double)BitConverter.ToSingle(Take(4)) : BitConverter.ToDouble(Take(8)),
        0x3C or 0x7A or 0x6E => n == 4 ? I32() / 10000m : ((long)I32() << 32 | (uint)I32()) / 10000m,
        0x3D or 0x3A or 0x6F => n == 4 ? Base.AddDays(U16()).AddMinutes(U16()) : Base.AddDays(I32()).AddTicks((long)Math.Round((uint)I32() * (TimeSpan.TicksPerSecond / 300.0))),
        0x24 => new Guid(Take(16)),
        _ => throw new NotSupportedException($"parameter type 0x{type:X2}"),
    };

    // One parameter value (after its name and status): TYPE_INFO then the value.
    public object Value()
    {
        int type = U8();
        switch (type)
        {
            case 0x30 or 0x32: return Fixed(type, 1);
            case 0x34: return Fixed(type, 2);
            case 0x38 or 0x3B or 0x7A or 0x3A: return Fixed(type, 4);
            case 0x7F or 0x3E or 0x3C or 0x3D: return Fixed(type, 8);
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24:
                { U8(); int n = U8(); return n == 0 ? null : Fixed(type, n); }
            case 0x6A or 0x6C:
                {
                    U8(); U8(); int scale = U8(), n = U8();
                    if (n == 0) return null;
                    bool pos = U8() == 1;
                    var mag = new byte[16]; Take(n - 1).CopyTo(mag, 0);
                    return new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !pos, (byte)scale);
                }
            case 0x28:
                return U8() == 0 ? null : new DateTime(1, 1, 1).AddDays(UInt(3));
            case 0x29 or 0x2A or 0x2B:
                {
                    int scale = U8(), n = U8();
                    if (n == 0) return null;
                    int tl = n - (type == 0x2A ? 3 : type == 0x2B ? 5 : 0);
                    long ticks = UInt(tl) * (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29) return new TimeSpan(ticks).ToString();
                    var d = new DateTime(1, 1, 1).AddDays(UInt(3)).AddTicks(ticks);
                    if (type == 0x2B) d = d.AddMinutes((short)U16());
                    return d;
                }
            case 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF:
                {
                    int max = U16();
                    if (type is not (0xA5 or 0xAD)) Take(5);
                    byte[] v;
                    if (max == 0xFFFF) v = Plp();
                    else { int n = U16(); v = n == 0xFFFF ? null : Take(n); }
                    if (v == null) return null;
                    return type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(v) : type is 0xA7 or 0xAF ? Encoding.Latin1.GetString(v) : v;
                }
            case 0x22 or 0x23 or 0x63:
                {
                    I32();
                    if (type != 0x22) Take(5);
                    int n = I32();
                    if (n == -1) return null;
                    var v = Take(n);
                    return type == 0x63 ? Encoding.Unicode.GetString(v) : type == 0x23 ? Encoding.Latin1.GetString(v) : v;
                }
            // Parameter types not handled above, such as sql_variant, xml or table-valued
            // parameters, are refused here, though SQL Server accepts them.
            default: throw new NotSupportedException($"parameter type 0x{type:X2}");
        }
    }

    // A value as a PostgreSQL literal: strings untyped, so '1' still meets an int column as on SQL Server.
    public static string Literal(object v)
    {
        switch (v)
        {
            case null: return "NULL";
            case string s: return "'" + s.Replace("'", "''") + "'";
            case bool b: return b ? "1" : "0";
            case DateTime d: return "TIMESTAMP '" + d.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "'";
            case byte[] b: return "'\\x" + Convert.ToHexString(b) + "'::bytea";
            case Guid g: return "'" + g + "'";
            default:
                var x = Convert.ToString(v, CultureInfo.InvariantCulture);
                return x.StartsWith('-') ? "(" + x + ")" : x;
        }
    }
}
