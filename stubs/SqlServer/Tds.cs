// Stand-in for Microsoft SQL Server: the TDS 7.4 wire format (packets, request parsing, reply
// tokens) as far as the SqlClient of the BuyOut programs uses it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace StandIn.SqlServer {
    /// <summary>Reads whole TDS messages (packets up to the end-of-message bit) and writes replies.</summary>
    class TdsStream {
        readonly Stream mStream;
        public int PacketSize = 4096;
        public TdsStream(Stream s) { mStream = s; }

        /// <summary>Returns the message type and body, or null at end of stream.</summary>
        public (byte Type, byte Status, byte[] Body)? ReadMessage() {
            var body = new MemoryStream();
            byte type = 0, first = 0;
            bool start = true;
            while (true) {
                byte[] h = ReadExact(8);
                if (h == null) return null;
                if (start) { type = h[0]; first = h[1]; start = false; }
                int len = (h[2] << 8) | h[3];
                byte[] data = ReadExact(len - 8);
                if (data == null) return null;
                body.Write(data, 0, data.Length);
                if ((h[1] & 1) != 0) break;
            }
            return (type, first, body.ToArray());
        }

        byte[] ReadExact(int n) {
            byte[] b = new byte[n];
            int got = 0;
            while (got < n) {
                int r = mStream.Read(b, got, n - got);
                if (r <= 0) return null;
                got += r;
            }
            return b;
        }

        public void WriteMessage(byte type, byte[] data) {
            int max = PacketSize - 8, off = 0;
            byte id = 1;
            do {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                byte[] p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                // Bytes 4 and 5, which carry the session's process ID, stay zero in this stub,
                // whereas SQL Server fills them with the session's ID in the packets it sends
                // back.
                p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                mStream.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            mStream.Flush();
        }
    }

    /// <summary>Sequential reader over a request body.</summary>
    class TdsReader {
        readonly byte[] mB;
        public int Pos;
        public TdsReader(byte[] b, int pos = 0) { mB = b; Pos = pos; }
        public bool End => Pos >= mB.Length;
        public byte Byte() => mB[Pos++];
        public ushort UShort() { ushort v = BitConverter.ToUInt16(mB, Pos); Pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(mB, Pos); Pos += 4; return v; }
        public uint UInt() { uint v = BitConverter.ToUInt32(mB, Pos); Pos += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(mB, Pos); Pos += 8; return v; }
        public ulong ULong() { ulong v = BitConverter.ToUInt64(mB, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { byte[] r = new byte[n]; Buffer.BlockCopy(mB, Pos, r, 0, n); Pos += n; return r; }
        public string Unicode(int chars) { string s = Encoding.Unicode.GetString(mB, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => Unicode(Byte());
        public string USVarChar() => Unicode(UShort());
        /// <summary>Skips ALL_HEADERS and returns the transaction descriptor it carries.</summary>
        public long AllHeaders() {
            int start = Pos, total = Int();
            long descriptor = 0;
            while (Pos < start + total) {
                int len = Int();
                int hstart = Pos - 4;
                ushort type = UShort();
                if (type == 2) descriptor = Long();
                Pos = hstart + len;
            }
            Pos = start + total;
            return descriptor;
        }
    }

    /// <summary>Builds a reply message out of tokens.</summary>
    class TdsWriter {
        public readonly MemoryStream Buf = new MemoryStream();
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public void Byte(byte b) => Buf.WriteByte(b);
        public void UShort(int v) { Byte((byte)v); Byte((byte)(v >> 8)); }
        public void Int(int v) => Buf.Write(BitConverter.GetBytes(v), 0, 4);
        public void Long(long v) => Buf.Write(BitConverter.GetBytes(v), 0, 8);
        public void Bytes(byte[] b) => Buf.Write(b, 0, b.Length);
        public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void USVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public byte[] ToArray() => Buf.ToArray();

        /// <summary>Writes a token whose body has a 2-byte length before it.</summary>
        public void Token(byte token, Action<TdsWriter> body) {
            var w = new TdsWriter();
            body(w);
            byte[] b = w.ToArray();
            Byte(token); UShort(b.Length); Bytes(b);
        }

        public void EnvChange(byte type, string newValue, string oldValue) =>
            Token(0xE3, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) =>
            Token(0xE3, w => { w.Byte(type); w.Byte((byte)newValue.Length); w.Bytes(newValue); w.Byte((byte)oldValue.Length); w.Bytes(oldValue); });

        public void Message(bool error, int number, byte state, byte cls, string text, string proc = "", int line = 1) =>
            Token(error ? (byte)0xAA : (byte)0xAB, w => {
                w.Int(number); w.Byte(state); w.Byte(cls); w.USVarChar(text);
                // The server name is always "localhost" in this stub, whereas SQL Server puts its
                // own server name into the ERROR and INFO tokens it sends.
                w.BVarChar("localhost"); w.BVarChar(proc); w.Int(line);
            });

        public const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;
        public const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
        public void Done(byte token, ushort status, ushort curCmd, long count) {
            Byte(token); UShort(status); UShort(curCmd); Long(count);
        }
    }
}
