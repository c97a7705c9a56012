// TDS 7.4 framing for the SQL Server stand-in: packets, request parsing (RPC parameter types and values,
// table-valued parameters) and the response tokens the client reads.
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStub;

/// <summary>One client socket: reads request messages, sends response messages split into packets.</summary>
sealed class TdsPipe(Stream stream)
{
    public int PacketSize = 4096;
    byte packetId;

    /// <summary>The next message: type, status bits of its first packet (0x08: reset connection) and payload.
    /// An attention (type 6) drops any partial message.</summary>
    public (byte Type, byte Status, byte[] Data)? Read()
    {
        var body = new MemoryStream();
        var head = new byte[8];
        byte type = 0, status = 0;
        while (true)
        {
            if (!ReadExact(head)) return null;
            var data = new byte[BinaryPrimitives.ReadUInt16BigEndian(head.AsSpan(2)) - 8];
            if (!ReadExact(data)) return null;
            if (head[0] == 6) return (6, head[1], data);
            if (type == 0) { type = head[0]; status = head[1]; }
            body.Write(data);
            if ((head[1] & 1) == 0) continue;
            if ((head[1] & 2) != 0) { body.SetLength(0); type = 0; continue; } // ignore bit: client withdrew the message
            return (type, status, body.ToArray());
        }
    }

    bool ReadExact(byte[] buf)
    {
        for (int n = 0; n < buf.Length;)
        {
            int r = stream.Read(buf, n, buf.Length - n);
            if (r <= 0) return false;
            n += r;
        }
        return true;
    }

    /// <summary>Sends payload bytes as type-4 packets; the last packet carries EOM when <paramref name="last"/>.</summary>
    public void Send(ReadOnlySpan<byte> payload, bool last)
    {
        int max = PacketSize - 8;
        var packet = new byte[PacketSize];
        do
        {
            int n = Math.Min(max, payload.Length);
            packet[0] = 4;
            packet[1] = (byte)(last && n == payload.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            packet[4] = packet[5] = 0;
            packet[6] = ++packetId;
            packet[7] = 0;
            payload[..n].CopyTo(packet.AsSpan(8));
            stream.Write(packet, 0, n + 8);
            payload = payload[n..];
        } while (payload.Length > 0);
        stream.Flush();
    }
}

/// <summary>Little-endian reader over one request payload.</summary>
sealed class TdsReader(byte[] b, int pos = 0)
{
    public int Pos = pos;
    public bool End => Pos >= b.Length;
    public byte[] Buffer => b;
    public byte U8() => b[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public uint U32() => (uint)I32();
    public long I64() { var v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Chars(int n) { var v = Encoding.Unicode.GetString(b, Pos, n * 2); Pos += n * 2; return v; }
    public string BVarchar() => Chars(U8());
    public void SkipAllHeaders() { int total = I32(); Pos += total - 4; }
    public long UInt(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)U8() << (8 * i); return v; }
}

/// <summary>A TDS TYPE_INFO: the type of an RPC parameter, a TVP column, or a column/return value we send.</summary>
sealed class TdsType
{
    public byte Id;
    public int Len;            // fixed size, BYTELEN/USHORTLEN max length (0xFFFF = PLP) or LONGLEN
    public byte Prec, Scale;
    public string? TvpSchema, TvpName;
    public List<TdsType>? Columns;

    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252)!;

    public bool IsPlp => Len == 0xFFFF && Id is 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF or 0xF1;

    public static TdsType Read(TdsReader r)
    {
        var t = new TdsType { Id = r.U8() };
        switch (t.Id)
        {
            case 0x30: case 0x32: t.Len = 1; break;                                   // tinyint, bit
            case 0x34: t.Len = 2; break;                                              // smallint
            case 0x38: case 0x3A: case 0x3B: case 0x7A: t.Len = 4; break;             // int, smalldatetime, real, smallmoney
            case 0x3C: case 0x3D: case 0x3E: case 0x7F: t.Len = 8; break;             // money, datetime, float, bigint
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: t.Len = r.U8(); break;
            case 0x6A: case 0x6C: t.Len = r.U8(); t.Prec = r.U8(); t.Scale = r.U8(); break;
            case 0x28: t.Len = 3; break;                                              // date
            case 0x29: case 0x2A: case 0x2B: t.Scale = r.U8(); break;                 // time, datetime2, datetimeoffset
            case 0xA5: case 0xAD: t.Len = r.U16(); break;                             // varbinary, binary
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = r.U16(); r.Bytes(5); break; // (n)(var)char + collation
            case 0x22: t.Len = r.I32(); break;                                        // image
            case 0x23: case 0x63: t.Len = r.I32(); r.Bytes(5); break;                 // text, ntext
            case 0xF1:                                                                // xml
                t.Len = 0xFFFF;
                if (r.U8() != 0) { r.BVarchar(); r.BVarchar(); r.Chars(r.U16()); }
                break;
            case 0xF3:                                                                // table-valued parameter
                r.BVarchar(); t.TvpSchema = r.BVarchar(); t.TvpName = r.BVarchar();
                break;
            // Types outside this list are refused here, such as sql_variant and CLR user-defined
            // types, which SQL Server accepts as RPC parameters.
            default: throw new NotSupportedException($"TDS type 0x{t.Id:X2} is not supported by the stand-in");
        }
        return t;
    }

    /// <summary>Reads one value of this type (TYPE_VARBYTE); null for NULL. A TVP reads as a list of rows.</summary>
    public object? ReadValue(TdsReader r)
    {
        switch (Id)
        {
            case 0x30: return r.U8();
            case 0x32: return r.U8() != 0;
            case 0x34: return (short)r.U16();
            case 0x38: return r.I32();
            case 0x7F: return r.I64();
            case 0x3B: return BitConverter.Int32BitsToSingle(r.I32());
            case 0x3E: return BitConverter.Int64BitsToDouble(r.I64());
            case 0x3C: case 0x3D: case 0x3A: case 0x7A: return Fixed(r, Id, Len);
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
            {
                int n = r.U8();
                if (n == 0) return null;
                return Id switch
                {
                    0x24 => new Guid(r.Bytes(16)),
                    0x26 => n switch { 1 => r.U8(), 2 => (short)r.U16(), 4 => r.I32(), _ => (object)r.I64() },
                    0x68 => r.U8() != 0,
                    0x6D => n == 4 ? BitConverter.Int32BitsToSingle(r.I32()) : BitConverter.Int64BitsToDouble(r.I64()),
                    0x6E => Fixed(r, 0x3C, n),
                    _ => Fixed(r, 0x3D, n),
                };
            }
            case 0x6A: case 0x6C:
            {
                int n = r.U8();
                if (n == 0) return null;
                bool positive = r.U8() == 1;
                var mag = new BigInteger(r.Bytes(n - 1), isUnsigned: true);
                decimal d = (decimal)mag / Pow10(Scale);
                return positive ? d : -d;
            }
            case 0x28: return r.U8() == 0 ? null : DateTime.MinValue.AddDays(r.UInt(3));
            case 0x29: { int n = r.U8(); return n == 0 ? null : Time(r, n); }
            case 0x2A: { int n = r.U8(); if (n == 0) return null; var t = Time(r, n - 3); return DateTime.MinValue.AddDays(r.UInt(3)) + t; }
            case 0x2B:
            {
                int n = r.U8();
                if (n == 0) return null;
                var t = Time(r, n - 5);
                var utc = DateTime.MinValue.AddDays(r.UInt(3)) + t;
                var off = TimeSpan.FromMinutes((short)r.U16());
                return new DateTimeOffset(utc + off, off);
            }
            case 0xF3: return ReadTvp(r);
        }
        byte[]? bytes;
        if (IsPlp) bytes = ReadPlp(r);
        else if (Id is 0x22 or 0x23 or 0x63) { int n = r.I32(); bytes = n < 0 ? null : r.Bytes(n); }
        else { int n = r.U16(); bytes = n == 0xFFFF ? null : r.Bytes(n); }
        if (bytes == null) return null;
        return Id switch
        {
            0xA7 or 0xAF or 0x23 => Ansi.GetString(bytes),
            0xE7 or 0xEF or 0x63 or 0xF1 => Encoding.Unicode.GetString(bytes),
            _ => bytes,
        };
    }

    static object Fixed(TdsReader r, byte id, int len)
    {
        if (id == 0x3C) return len == 4 ? r.I32() / 10000m : (((long)r.I32() << 32) | r.U32()) / 10000m;
        if (len == 4) { var day = DateTime.MinValue.AddYears(1899).AddDays(r.U16()); return day.AddMinutes(r.U16()); }
        var date = new DateTime(1900, 1, 1).AddDays(r.I32());
        return date.AddMilliseconds((int)(r.U32() / 0.3 + 0.5)); // 1/300 s ticks, rounded as SqlDateTime does
    }

    TimeSpan Time(TdsReader r, int n) => TimeSpan.FromTicks(r.UInt(n) * (long)Math.Pow(10, 7 - Scale));

    static decimal Pow10(int n) { decimal p = 1; for (int i = 0; i < n; i++) p *= 10; return p; }

    static byte[]? ReadPlp(TdsReader r)
    {
        if ((ulong)r.I64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = r.I32()) != 0;) ms.Write(r.Bytes(n));
        return ms.ToArray();
    }

    /// <summary>TVP value: column metadata (names arrive empty), then rows until the end token.</summary>
    List<object?[]>? ReadTvp(TdsReader r)
    {
        int count = r.U16();
        Columns = [];
        if (count != 0xFFFF)
            for (int i = 0; i < count; i++)
            {
                r.U32(); r.U16();            // user type, flags
                Columns.Add(Read(r));
                r.BVarchar();                // column name (empty)
            }
        for (byte tok; (tok = r.U8()) != 0;) // optional ordering tokens
            if (tok == 0x10) { int n = r.U16(); r.Pos += n * 3; }
            else if (tok == 0x11) { int n = r.U16(); r.Pos += n * 2; }
        var rows = new List<object?[]>();
        while (r.U8() == 1)
            rows.Add(Columns.Select(c => c.ReadValue(r)).ToArray());
        return count == 0xFFFF ? null : rows;
    }

    // ---- writing (column metadata, rows, return values) ----

    public void WriteInfo(TdsWriter w)
    {
        w.U8(Id);
        switch (Id)
        {
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6F: w.U8((byte)Len); break;
            case 0x6A: w.U8((byte)Len); w.U8(Prec); w.U8(Scale); break;
            case 0x29: case 0x2A: w.U8(Scale); break;
            case 0xA5: w.U16(Len); break;
            case 0xE7: w.U16(Len); w.Bytes(Collation); break;
        }
    }

    public void WriteValue(TdsWriter w, object? v)
    {
        if (v is null or DBNull)
        {
            if (Id == 0xE7 || Id == 0xA5) { if (IsPlp) w.I64(-1); else w.U16(0xFFFF); }
            else w.U8(0);
            return;
        }
        switch (Id)
        {
            case 0x26: w.U8((byte)Len); long l = Convert.ToInt64(v); for (int i = 0; i < Len; i++) w.U8((byte)(l >> (8 * i))); break;
            case 0x68: w.U8(1); w.U8(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
            case 0x6D:
                w.U8((byte)Len);
                if (Len == 4) w.I32(BitConverter.SingleToInt32Bits(Convert.ToSingle(v))); else w.I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v)));
                break;
            case 0x6A:
            {
                decimal d = decimal.Round(Convert.ToDecimal(v), Scale);
                int[] bits = decimal.GetBits(d);
                var mag = ((new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0])
                          * BigInteger.Pow(10, Scale - ((bits[3] >> 16) & 0xFF));
                w.U8(17); w.U8(d < 0 ? (byte)0 : (byte)1);
                var bytes = new byte[16];
                mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                w.Bytes(bytes);
                break;
            }
            case 0x24: w.U8(16); w.Bytes((v is Guid g ? g : Guid.Parse(v.ToString()!)).ToByteArray()); break;
            case 0x6F:
            {
                var dt = Values.ToDateTime(v);
                w.U8(8);
                w.I32((dt.Date - new DateTime(1900, 1, 1)).Days);
                w.I32((int)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                break;
            }
            case 0x2A: { var dt = Values.ToDateTime(v); w.U8(8); w.UInt(dt.TimeOfDay.Ticks, 5); w.UInt(dt.Ticks / TimeSpan.TicksPerDay, 3); break; }
            case 0x28: { var dt = Values.ToDateTime(v); w.U8(3); w.UInt(dt.Ticks / TimeSpan.TicksPerDay, 3); break; }
            case 0x29: w.U8(5); w.UInt(Values.ToTime(v).Ticks, 5); break;
            case 0xE7: WriteBytes(w, Encoding.Unicode.GetBytes(Values.ToText(v))); break;
            case 0xA5: WriteBytes(w, (byte[])v); break;
            // Columns and return values can only go out in the types handled above, and any other
            // type throws. SQL Server sends every type it stores in that type's own wire form.
            default: throw new NotSupportedException($"cannot send TDS type 0x{Id:X2}");
        }
    }

    void WriteBytes(TdsWriter w, byte[] b)
    {
        if (!IsPlp) { w.U16(b.Length); w.Bytes(b); return; }
        w.I64(b.Length);
        if (b.Length > 0) { w.I32(b.Length); w.Bytes(b); }
        w.I32(0);
    }
}

/// <summary>Builds response tokens and sends them as packets (full packets go out as the buffer grows).</summary>
sealed class TdsWriter(TdsPipe pipe)
{
    readonly MemoryStream ms = new();
    (byte Token, ushort Status, ushort Cmd, long Count)? pendingDone;
    public bool DonePending => pendingDone != null;

    public void U8(byte v) { FlushDone(); ms.WriteByte(v); }
    public void U16(int v) { U8((byte)v); U8((byte)(v >> 8)); }
    public void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); Bytes(b); }
    public void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); Bytes(b); }
    public void UInt(long v, int n) { for (int i = 0; i < n; i++) U8((byte)(v >> (8 * i))); }
    public void Bytes(ReadOnlySpan<byte> b) { FlushDone(); ms.Write(b); if (ms.Length > 65536) SendFull(); }
    public void BVarchar(string s) { U8((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarchar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>A token with a 2-byte length prefix (ENVCHANGE, LOGINACK, ERROR).</summary>
    void Sized(byte token, Action<TdsWriter> body)
    {
        var inner = new TdsWriter(pipe);
        body(inner);
        U8(token); U16((int)inner.ms.Length); Bytes(inner.ms.ToArray());
    }

    public void EnvChange(byte type, string now, string old) => Sized(0xE3, t => { t.U8(type); t.BVarchar(now); t.BVarchar(old); });
    public void EnvChange(byte type, byte[] now, byte[] old) => Sized(0xE3, t => { t.U8(type); t.U8((byte)now.Length); t.Bytes(now); t.U8((byte)old.Length); t.Bytes(old); });

    public void LoginAck() => Sized(0xAD, t =>
    {
        t.U8(1); t.Bytes([0x74, 0x00, 0x00, 0x04]);
        t.BVarchar("SQL Server stand-in");
        t.Bytes([13, 0, 0x13, 0x88]); // version 13.0.5000
    });

    public void Error(int number, byte severity, string message) => Sized(0xAA, t =>
    {
        t.I32(number); t.U8(1); t.U8(severity);
        t.UsVarchar(message); t.BVarchar("stand-in"); t.BVarchar(""); t.I32(1);
    });

    public void ReturnStatus(int v) { U8(0x79); I32(v); }

    public void ReturnValue(int ordinal, string name, TdsType type, object? value)
    {
        U8(0xAC); U16(ordinal); BVarchar(name); U8(1); I32(0); U16(1);
        type.WriteInfo(this); type.WriteValue(this, value);
    }

    public void ColMetadata(IReadOnlyList<(string Name, TdsType Type)> cols)
    {
        U8(0x81); U16(cols.Count);
        // Every column is sent with user type 0 and only the nullable flag set. SQL Server reports
        // each column's real nullability, identity and other flags.
        foreach (var (name, type) in cols) { I32(0); U16(1); type.WriteInfo(this); BVarchar(name); }
    }

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); the MORE bit is set if anything follows.</summary>
    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        FlushDone();
        pendingDone = (token, status, cmd, count);
    }

    void FlushDone(bool more = true)
    {
        if (pendingDone is not { } d) return;
        pendingDone = null;
        ms.WriteByte(d.Token);
        ushort status = (ushort)(more ? d.Status | 1 : d.Status);
        ms.WriteByte((byte)status); ms.WriteByte((byte)(status >> 8));
        ms.WriteByte((byte)d.Cmd); ms.WriteByte((byte)(d.Cmd >> 8));
        Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, d.Count); ms.Write(b);
    }

    void SendFull()
    {
        int size = pipe.PacketSize - 8, n = (int)ms.Length / size * size;
        if (n == 0) return;
        var all = ms.ToArray();
        pipe.Send(all.AsSpan(0, n), last: false);
        ms.SetLength(0);
        ms.Write(all, n, all.Length - n);
    }

    /// <summary>Ends the response message; the last DONE loses its MORE bit.</summary>
    public void EndMessage()
    {
        FlushDone(more: false);
        pipe.Send(ms.ToArray(), last: true);
        ms.SetLength(0);
    }

}
