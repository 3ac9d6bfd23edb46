// Stand-in for Microsoft SQL Server: converts values between TDS (RPC parameters, result rows)
// and the PostgreSQL types the T-SQL types are mapped to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace StandIn.SqlServer {
    /// <summary>One parameter of an RPC request.</summary>
    class RpcParam {
        public string Name;
        public bool Output;
        public object Value;
        public NpgsqlDbType PgType;
        public string SqlType;
    }

    static class Values {
        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        /// <summary>Reads TYPE_INFO and the value of one RPC parameter.</summary>
        public static RpcParam ReadParam(TdsReader r) {
            var p = new RpcParam { Name = r.BVarChar() };
            p.Output = (r.Byte() & 1) != 0;
            byte type = r.Byte();
            switch (type) {
                case 0x26: { r.Byte(); int n = r.Byte(); p.SqlType = "bigint";
                        p.PgType = n == 8 ? NpgsqlDbType.Bigint : n == 2 ? NpgsqlDbType.Smallint : n == 1 ? NpgsqlDbType.Smallint : NpgsqlDbType.Integer;
                        p.Value = n == 0 ? null : n == 1 ? (short)r.Byte() : n == 2 ? (short)r.UShort() : n == 4 ? r.Int() : (object)r.Long();
                        if (n == 4) p.Value = (int)p.Value; break; }
                case 0x30: p.PgType = NpgsqlDbType.Smallint; p.Value = (short)r.Byte(); break;
                case 0x34: p.PgType = NpgsqlDbType.Smallint; p.Value = (short)r.UShort(); break;
                case 0x38: p.PgType = NpgsqlDbType.Integer; p.Value = r.Int(); break;
                case 0x7F: p.PgType = NpgsqlDbType.Bigint; p.Value = r.Long(); break;
                // Type 0x32 (bit) reaches PostgreSQL as an integer holding the raw byte in this
                // stub, unlike SQL Server, which keeps such a parameter a bit.
                case 0x32: p.PgType = NpgsqlDbType.Integer; p.Value = (int)r.Byte(); break;
                case 0x68: { r.Byte(); int n = r.Byte(); p.PgType = NpgsqlDbType.Integer; p.Value = n == 0 ? null : (object)(int)r.Byte(); break; }
                case 0x6D: { r.Byte(); int n = r.Byte(); p.PgType = NpgsqlDbType.Double;
                        p.Value = n == 0 ? null : n == 4 ? (double)BitConverter.ToSingle(r.Bytes(4), 0) : (object)BitConverter.ToDouble(r.Bytes(8), 0); break; }
                case 0x3E: p.PgType = NpgsqlDbType.Double; p.Value = BitConverter.ToDouble(r.Bytes(8), 0); break;
                case 0x6E: { r.Byte(); int n = r.Byte(); p.PgType = NpgsqlDbType.Numeric;
                        if (n == 4) p.Value = r.Int() / 10000m;
                        else if (n == 8) { long hi = r.Int(); long lo = r.UInt(); p.Value = ((hi << 32) | lo) / 10000m; }
                        break; }
                case 0x6F: { r.Byte(); int n = r.Byte(); p.PgType = NpgsqlDbType.Timestamp;
                        if (n == 8) { int days = r.Int(); uint ticks = r.UInt(); p.Value = Base1900.AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0)); }
                        else if (n == 4) { int days = r.UShort(); int mins = r.UShort(); p.Value = Base1900.AddDays(days).AddMinutes(mins); }
                        break; }
                case 0x6A: case 0x6C: { r.Byte(); r.Byte(); int scale = r.Byte(); int n = r.Byte(); p.PgType = NpgsqlDbType.Numeric;
                        if (n > 0) { bool pos = r.Byte() == 1; var mag = new BigInteger(r.Bytes(n - 1), isUnsigned: true);
                            decimal d = (decimal)mag; for (int i = 0; i < scale; i++) d /= 10; p.Value = pos ? d : -d; }
                        break; }
                case 0x24: { r.Byte(); int n = r.Byte(); p.PgType = NpgsqlDbType.Uuid; p.Value = n == 0 ? null : (object)new Guid(r.Bytes(16)); break; }
                case 0x28: { int n = r.Byte(); p.PgType = NpgsqlDbType.Date;
                        if (n == 3) { byte[] b = r.Bytes(3); p.Value = new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16); } break; }
                case 0x29: case 0x2A: { int scale = r.Byte(); int n = r.Byte();
                        p.PgType = type == 0x29 ? NpgsqlDbType.Time : NpgsqlDbType.Timestamp;
                        if (n > 0) {
                            int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                            byte[] tb = r.Bytes(tlen); long t = 0;
                            for (int i = tlen - 1; i >= 0; i--) t = (t << 8) | tb[i];
                            for (int i = scale; i < 7; i++) t *= 10;
                            var ts = new TimeSpan(t);
                            if (type == 0x29) p.Value = ts;
                            else { byte[] b = r.Bytes(3); p.Value = new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16).Add(ts); }
                        }
                        break; }
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: {
                        // The five collation bytes are skipped here and in the ntext/text case, so
                        // non-Unicode strings are always decoded as Latin-1, unlike SQL Server,
                        // which decodes them with the code page of the parameter's collation.
                        int max = r.UShort(); r.Bytes(5);
                        bool unicode = type == 0xE7 || type == 0xEF;
                        byte[] b = max == 0xFFFF ? ReadPlp(r) : ReadShortLen(r);
                        p.PgType = NpgsqlDbType.Unknown;
                        p.Value = b == null ? null : unicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                        break; }
                case 0x63: case 0x23: {
                        r.Int(); r.Bytes(5); int n = r.Int();
                        p.PgType = NpgsqlDbType.Unknown;
                        if (n >= 0) { byte[] b = r.Bytes(n); p.Value = type == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b); }
                        break; }
                case 0xA5: case 0xAD: {
                        int max = r.UShort();
                        p.PgType = NpgsqlDbType.Bytea;
                        p.Value = max == 0xFFFF ? ReadPlp(r) : ReadShortLen(r);
                        break; }
                case 0x22: { r.Int(); int n = r.Int(); p.PgType = NpgsqlDbType.Bytea; if (n >= 0) p.Value = r.Bytes(n); break; }
                default:
                    // Any parameter type not handled above, such as xml, sql_variant or a
                    // table-valued parameter, throws in this stub, whereas SQL Server accepts
                    // these types.
                    throw new NotSupportedException($"The stand-in does not read parameters of TDS type 0x{type:X2}.");
            }
            return p;
        }

        static byte[] ReadShortLen(TdsReader r) {
            int n = r.UShort();
            return n == 0xFFFF ? null : r.Bytes(n);
        }

        static byte[] ReadPlp(TdsReader r) {
            ulong total = r.ULong();
            if (total == ulong.MaxValue) return null;
            var ms = new System.IO.MemoryStream();
            while (true) {
                int n = r.Int();
                if (n == 0) break;
                byte[] b = r.Bytes(n);
                ms.Write(b, 0, b.Length);
            }
            return ms.ToArray();
        }

        // ---- result sets ----

        enum Kind { Int1, Int2, Int4, Int8, Bit, Float4, Float8, Money, Decimal, DateTime, Date, Time, NVarChar, NVarCharMax, Guid, VarBinary, VarBinaryMax }

        class Col { public string Name; public Kind Kind; public int Scale; }

        /// <summary>Writes COLMETADATA and one ROW per row, typing each column from its PostgreSQL type.</summary>
        public static void WriteResult(TdsWriter w, string[] names, string[] pgTypes, List<object[]> rows) {
            var cols = new Col[names.Length];
            for (int i = 0; i < names.Length; i++) cols[i] = Classify(names[i], pgTypes[i], rows, i);
            w.Byte(0x81);
            w.UShort(cols.Length);
            foreach (var c in cols) {
                w.Int(0);
                w.UShort(0x0009);
                switch (c.Kind) {
                    case Kind.Int1: w.Byte(0x26); w.Byte(1); break;
                    case Kind.Int2: w.Byte(0x26); w.Byte(2); break;
                    case Kind.Int4: w.Byte(0x26); w.Byte(4); break;
                    case Kind.Int8: w.Byte(0x26); w.Byte(8); break;
                    case Kind.Bit: w.Byte(0x68); w.Byte(1); break;
                    case Kind.Float4: w.Byte(0x6D); w.Byte(4); break;
                    case Kind.Float8: w.Byte(0x6D); w.Byte(8); break;
                    case Kind.Money: w.Byte(0x6E); w.Byte(8); break;
                    // Every decimal column is announced with precision 38 and the 17-byte length,
                    // whatever its declared precision. SQL Server reports the column's declared
                    // precision and a length that fits it.
                    case Kind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte((byte)c.Scale); break;
                    case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                    case Kind.Date: w.Byte(0x28); break;
                    case Kind.Time: w.Byte(0x29); w.Byte(7); break;
                    // Every short nvarchar column is announced with an 8000-byte maximum and one
                    // fixed collation. SQL Server instead sends the column's declared length and
                    // its own collation.
                    case Kind.NVarChar: w.Byte(0xE7); w.UShort(8000); w.Bytes(TdsWriter.Collation); break;
                    case Kind.NVarCharMax: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(TdsWriter.Collation); break;
                    case Kind.Guid: w.Byte(0x24); w.Byte(16); break;
                    case Kind.VarBinary: w.Byte(0xA5); w.UShort(8000); break;
                    case Kind.VarBinaryMax: w.Byte(0xA5); w.UShort(0xFFFF); break;
                }
                w.BVarChar(c.Name);
            }
            foreach (var row in rows) {
                w.Byte(0xD1);
                for (int i = 0; i < cols.Length; i++) WriteValue(w, cols[i], row[i]);
            }
        }

        static Col Classify(string name, string pgType, List<object[]> rows, int i) {
            var c = new Col { Name = name };
            string t = pgType.ToLowerInvariant();
            switch (t) {
                case "smallint": c.Kind = Kind.Int2; break;
                case "integer": case "oid": c.Kind = Kind.Int4; break;
                case "bigint": c.Kind = Kind.Int8; break;
                case "boolean": case "numeric(1)": c.Kind = Kind.Bit; break;
                case "numeric(3)": c.Kind = Kind.Int1; break;
                case "numeric(19,4)": c.Kind = Kind.Money; break;
                case "real": c.Kind = Kind.Float4; break;
                case "double precision": c.Kind = Kind.Float8; break;
                case "date": c.Kind = Kind.Date; break;
                case "uuid": c.Kind = Kind.Guid; break;
                default:
                    if (t.StartsWith("numeric")) {
                        c.Kind = Kind.Decimal;
                        int comma = t.IndexOf(',');
                        if (comma > 0) c.Scale = int.Parse(t.Substring(comma + 1).TrimEnd(')'));
                        else foreach (var row in rows)
                            if (row[i] is decimal d) c.Scale = Math.Max(c.Scale, Math.Min(Scale(d), 18));
                    } else if (t.StartsWith("timestamp")) c.Kind = Kind.DateTime;
                    else if (t.StartsWith("time")) c.Kind = Kind.Time;
                    else if (t == "bytea") {
                        c.Kind = Kind.VarBinary;
                        foreach (var row in rows) if (row[i] is byte[] b && b.Length > 8000) c.Kind = Kind.VarBinaryMax;
                    } else {
                        c.Kind = Kind.NVarChar;
                        if (t == "text" || t == "unknown") c.Kind = Kind.NVarCharMax;
                        else foreach (var row in rows) if (row[i] != null && Str(row[i]).Length > 4000) c.Kind = Kind.NVarCharMax;
                    }
                    break;
            }
            return c;
        }

        static int Scale(decimal d) => (decimal.GetBits(d)[3] >> 16) & 0xFF;

        static string Str(object v) => v is string s ? s : Convert.ToString(v, CultureInfo.InvariantCulture);

        static void WriteValue(TdsWriter w, Col c, object v) {
            bool nul = v == null || v is DBNull;
            switch (c.Kind) {
                case Kind.Int1: if (nul) w.Byte(0); else { w.Byte(1); w.Byte(Convert.ToByte(v)); } break;
                case Kind.Int2: if (nul) w.Byte(0); else { w.Byte(2); w.UShort(Convert.ToInt16(v)); } break;
                case Kind.Int4: if (nul) w.Byte(0); else { w.Byte(4); w.Int(v is uint u ? (int)u : Convert.ToInt32(v)); } break;
                case Kind.Int8: if (nul) w.Byte(0); else { w.Byte(8); w.Long(Convert.ToInt64(v)); } break;
                case Kind.Bit: if (nul) w.Byte(0); else { w.Byte(1); w.Byte((byte)(v is bool b ? (b ? 1 : 0) : Convert.ToDecimal(v) != 0 ? 1 : 0)); } break;
                case Kind.Float4: if (nul) w.Byte(0); else { w.Byte(4); w.Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); } break;
                case Kind.Float8: if (nul) w.Byte(0); else { w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); } break;
                case Kind.Money:
                    if (nul) w.Byte(0);
                    else { long m = (long)Math.Round(Convert.ToDecimal(v) * 10000m); w.Byte(8); w.Int((int)(m >> 32)); w.Int((int)(m & 0xFFFFFFFF)); }
                    break;
                case Kind.Decimal:
                    if (nul) w.Byte(0);
                    else {
                        decimal d = Math.Round(Convert.ToDecimal(v), c.Scale);
                        var mag = new BigInteger(Math.Abs(d));
                        decimal frac = Math.Abs(d) - Math.Truncate(Math.Abs(d));
                        for (int k = 0; k < c.Scale; k++) { frac *= 10; mag = mag * 10 + (int)Math.Truncate(frac); frac -= Math.Truncate(frac); }
                        byte[] b = new byte[16];
                        byte[] m = mag.ToByteArray(isUnsigned: true);
                        Buffer.BlockCopy(m, 0, b, 0, Math.Min(16, m.Length));
                        w.Byte(17); w.Byte((byte)(d < 0 ? 0 : 1)); w.Bytes(b);
                    }
                    break;
                case Kind.DateTime:
                    if (nul) w.Byte(0);
                    else {
                        DateTime dt = (DateTime)v;
                        int days = (int)(dt.Date - Base1900).TotalDays;
                        uint ticks = (uint)Math.Round((dt - dt.Date).TotalMilliseconds * 0.3);
                        w.Byte(8); w.Int(days); w.Int((int)ticks);
                    }
                    break;
                case Kind.Date:
                    if (nul) w.Byte(0);
                    else {
                        DateTime dt = v is DateOnly d0 ? d0.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                        int days = (int)(dt.Date - new DateTime(1, 1, 1)).TotalDays;
                        w.Byte(3); w.Byte((byte)days); w.Byte((byte)(days >> 8)); w.Byte((byte)(days >> 16));
                    }
                    break;
                case Kind.Time:
                    if (nul) w.Byte(0);
                    else {
                        long t = v is TimeSpan ts ? ts.Ticks : v is TimeOnly to ? to.Ticks : 0;
                        w.Byte(5); for (int k = 0; k < 5; k++) w.Byte((byte)(t >> (8 * k)));
                    }
                    break;
                case Kind.Guid: if (nul) w.Byte(0); else { w.Byte(16); w.Bytes(((Guid)v).ToByteArray()); } break;
                case Kind.NVarChar:
                    if (nul) w.UShort(0xFFFF);
                    else { byte[] b = Encoding.Unicode.GetBytes(Str(v)); w.UShort(b.Length); w.Bytes(b); }
                    break;
                case Kind.VarBinary:
                    if (nul) w.UShort(0xFFFF); else { byte[] b = (byte[])v; w.UShort(b.Length); w.Bytes(b); }
                    break;
                case Kind.NVarCharMax: case Kind.VarBinaryMax:
                    if (nul) w.Long(-1);
                    else {
                        byte[] b = c.Kind == Kind.NVarCharMax ? Encoding.Unicode.GetBytes(Str(v)) : (byte[])v;
                        w.Long(b.Length);
                        if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
                        w.Int(0);
                    }
                    break;
            }
        }
    }
}
