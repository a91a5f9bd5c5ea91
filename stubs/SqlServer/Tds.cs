// Stand-in for SQL Server: the TDS 7.4 wire format that System.Data.SqlClient speaks
// (packets, the tokens of a response, and the values of the types that this project sends and reads).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Imitates the SQL Server side of the TDS wire format, covering only the types listed here.
/// TdsStream joins incoming packets into one message payload until the end-of-message status bit,
/// and splits an outgoing payload into packets of at most PacketSize bytes. PayloadReader reads
/// parameter type descriptions and values from that payload, little-endian. TokenWriter builds a
/// response token stream in memory, whose ToArray result is then handed to WriteMessage.
/// </summary>
public static class TdsType
{
    public const byte Null = 0x1F, Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, Int8 = 0x7F, Flt4 = 0x3B, Flt8 = 0x3E,
        DateTime = 0x3D, DateTim4 = 0x3A, Money = 0x3C, Money4 = 0x7A, Guid = 0x24, IntN = 0x26, BitN = 0x68, FltN = 0x6D,
        DateTimN = 0x6F, MoneyN = 0x6E, DecimalN = 0x6A, NumericN = 0x6C, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A,
        DateTimeOffsetN = 0x2B, BigVarChar = 0xA7, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF, BigVarBinary = 0xA5,
        BigBinary = 0xAD;
}

/// <summary>The type of a parameter as the client described it (TYPE_INFO).</summary>
public sealed class TypeInfo
{
    public byte Type;
    public int Length;
    public byte Precision, Scale;
    public byte[] Collation = Array.Empty<byte>();
    public bool IsPlp => Length == 0xFFFF && (Type == TdsType.NVarChar || Type == TdsType.BigVarChar || Type == TdsType.BigVarBinary);
}

/// <summary>Reads one request message (the payload of its packets) and writes packets back.</summary>
public sealed class TdsStream(NetworkStream net)
{
    public int PacketSize = 4096;
    private byte packetId;

    public (byte type, byte status, byte[] payload)? ReadMessage()
    {
        var payload = new MemoryStream();
        var header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header)) return null;
            var length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var body = new byte[length - 8];
            if (!ReadExactly(body)) return null;
            payload.Write(body);
            if ((header[1] & 0x01) != 0) return (header[0], header[1], payload.ToArray());
        }
    }

    private bool ReadExactly(byte[] buffer)
    {
        var read = 0;
        while (read < buffer.Length)
        {
            var n = net.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    public void WriteMessage(byte type, byte[] data)
    {
        var max = PacketSize - 8;
        var offset = 0;
        do
        {
            var size = Math.Min(max, data.Length - offset);
            var packet = new byte[size + 8];
            packet[0] = type;
            packet[1] = (byte)(offset + size >= data.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            // Header bytes 4 and 5 (the SPID) and byte 7 (the window) are always left zero here,
            // whereas SQL Server puts the session's SPID in bytes 4 and 5 of each packet it sends.
            packet[6] = ++packetId;
            Array.Copy(data, offset, packet, 8, size);
            net.Write(packet);
            offset += size;
        } while (offset < data.Length);
    }
}

/// <summary>Little-endian reader over a request payload.</summary>
public sealed class PayloadReader(byte[] data, int position = 0)
{
    public int Position = position;
    public bool AtEnd => Position >= data.Length;
    public byte Byte() => data[Position++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Position)); Position += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Position)); Position += 4; return v; }
    public uint UInt() { var v = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Position)); Position += 4; return v; }
    public ulong ULong() { var v = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Position)); Position += 8; return v; }
    public byte[] Bytes(int n) { var v = data.AsSpan(Position, n).ToArray(); Position += n; return v; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(Byte());

    public void SkipAllHeaders()
    {
        var total = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Position));
        Position += (int)total;
    }

    public TypeInfo TypeInfo()
    {
        var info = new TypeInfo { Type = Byte() };
        switch (info.Type)
        {
            case TdsType.Null: info.Length = 0; break;
            case TdsType.Int1: case TdsType.Bit: info.Length = 1; break;
            case TdsType.Int2: info.Length = 2; break;
            case TdsType.Int4: case TdsType.Flt4: case TdsType.DateTim4: case TdsType.Money4: info.Length = 4; break;
            case TdsType.Int8: case TdsType.Flt8: case TdsType.DateTime: case TdsType.Money: info.Length = 8; break;
            case TdsType.DateN: info.Length = 3; break;
            case TdsType.TimeN: case TdsType.DateTime2N: case TdsType.DateTimeOffsetN: info.Scale = Byte(); break;
            case TdsType.DecimalN: case TdsType.NumericN: info.Length = Byte(); info.Precision = Byte(); info.Scale = Byte(); break;
            case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.DateTimN: case TdsType.MoneyN: case TdsType.Guid:
                info.Length = Byte(); break;
            case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.NVarChar: case TdsType.NChar:
                info.Length = UShort(); info.Collation = Bytes(5); break;
            case TdsType.BigVarBinary: case TdsType.BigBinary: info.Length = UShort(); break;
            // Any type not listed here throws, whereas SQL Server also accepts parameters of other
            // types, such as xml, text, ntext, image, sql_variant or user-defined types.
            default: throw new NotSupportedException($"TDS type 0x{info.Type:X2} is not handled by this stand-in");
        }
        return info;
    }

    /// <summary>Reads a value of the given type as a .NET value (DBNull.Value for null).</summary>
    public object Value(TypeInfo info)
    {
        switch (info.Type)
        {
            case TdsType.Null: return DBNull.Value;
            case TdsType.Int1: return (int)Byte();
            case TdsType.Bit: return Byte() != 0;
            case TdsType.Int2: return (int)(short)UShort();
            case TdsType.Int4: return Int();
            case TdsType.Int8: return (long)ULong();
            case TdsType.Flt4: return BitConverter.Int32BitsToSingle(Int());
            case TdsType.Flt8: return BitConverter.Int64BitsToDouble((long)ULong());
            case TdsType.DateTime: return DateTimeValue(Int(), UInt());
            case TdsType.DateN:
            case TdsType.TimeN:
            case TdsType.DateTime2N:
                {
                    var len = Byte();
                    if (len == 0) return DBNull.Value;
                    var bytes = Bytes(len);
                    return info.Type == TdsType.DateN ? new DateTime(1, 1, 1).AddDays(Int24(bytes, 0)) : Temporal(info, bytes);
                }
            case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.DateTimN: case TdsType.MoneyN:
            case TdsType.Guid: case TdsType.DecimalN: case TdsType.NumericN:
                {
                    var len = Byte();
                    if (len == 0) return DBNull.Value;
                    var bytes = Bytes(len);
                    return info.Type switch
                    {
                        TdsType.IntN => len switch { 1 => bytes[0], 2 => BitConverter.ToInt16(bytes), 4 => BitConverter.ToInt32(bytes), _ => (object)BitConverter.ToInt64(bytes) },
                        TdsType.BitN => bytes[0] != 0,
                        TdsType.FltN => len == 4 ? BitConverter.ToSingle(bytes) : BitConverter.ToDouble(bytes),
                        TdsType.DateTimN => len == 4
                            ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes)).AddMinutes(BitConverter.ToUInt16(bytes, 2))
                            : DateTimeValue(BitConverter.ToInt32(bytes), BitConverter.ToUInt32(bytes, 4)),
                        TdsType.MoneyN => len == 4 ? BitConverter.ToInt32(bytes) / 10000m : ((long)BitConverter.ToUInt32(bytes) << 32 | BitConverter.ToUInt32(bytes, 4)) / 10000m,
                        TdsType.Guid => new Guid(bytes),
                        _ => DecimalValue(bytes, info.Scale),
                    };
                }
            default:
                {
                    byte[]? bytes;
                    if (info.IsPlp) bytes = Plp();
                    else
                    {
                        var len = UShort();
                        bytes = len == 0xFFFF ? null : Bytes(len);
                    }
                    if (bytes == null) return DBNull.Value;
                    return info.Type switch
                    {
                        TdsType.NVarChar or TdsType.NChar => Encoding.Unicode.GetString(bytes),
                        TdsType.BigVarChar or TdsType.BigChar => Encoding.Latin1.GetString(bytes),
                        _ => bytes,
                    };
                }
        }
    }

    private byte[]? Plp()
    {
        var total = ULong();
        if (total == ulong.MaxValue) return null;
        var result = new MemoryStream();
        while (true)
        {
            var chunk = (int)UInt();
            if (chunk == 0) return result.ToArray();
            result.Write(Bytes(chunk));
        }
    }

    private static int Int24(byte[] b, int offset) => b[offset] | b[offset + 1] << 8 | b[offset + 2] << 16;

    private static object Temporal(TypeInfo info, byte[] bytes)
    {
        var timeLength = info.Type == TdsType.TimeN ? bytes.Length : bytes.Length - 3;
        long units = 0;
        for (var i = timeLength - 1; i >= 0; i--) units = units << 8 | bytes[i];
        var ticks = units * (long)Math.Pow(10, 7 - info.Scale);
        if (info.Type == TdsType.TimeN) return new TimeSpan(ticks);
        return new DateTime(1, 1, 1).AddDays(Int24(bytes, timeLength)).AddTicks(ticks);
    }

    private static DateTime DateTimeValue(int days, uint ticks300) =>
        new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks300 * (10_000_000.0 / 300)));

    private static decimal DecimalValue(byte[] bytes, byte scale)
    {
        var magnitude = new System.Numerics.BigInteger(bytes.AsSpan(1), isUnsigned: true);
        var value = (decimal)magnitude / (decimal)Math.Pow(10, scale);
        return bytes[0] == 1 ? value : -value;
    }
}

/// <summary>Builds a response: tokens and values, little-endian.</summary>
public sealed class TokenWriter
{
    /// <summary>
    /// Every character column is always described with this one fixed collation, whereas SQL Server
    /// sends the collation of the actual column or database.
    /// </summary>
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    private readonly MemoryStream buffer = new();
    public const ushort DoneFinal = 0x00, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

    public byte[] ToArray() => buffer.ToArray();
    public bool IsEmpty => buffer.Length == 0;
    public void Byte(byte b) => buffer.WriteByte(b);
    public void Bytes(ReadOnlySpan<byte> b) => buffer.Write(b);
    public void UShort(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); buffer.Write(b); }
    public void Int(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); buffer.Write(b); }
    public void Long(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); buffer.Write(b); }
    public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void USVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>A token whose USHORT length precedes its body.</summary>
    public void Sized(byte token, Action<TokenWriter> body)
    {
        var inner = new TokenWriter();
        body(inner);
        var data = inner.ToArray();
        Byte(token);
        UShort(data.Length);
        Bytes(data);
    }

    public void EnvChange(byte type, string newValue, string oldValue) =>
        Sized(0xE3, t => { t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue); });

    public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) =>
        Sized(0xE3, t => { t.Byte(type); t.Byte((byte)newValue.Length); t.Bytes(newValue); t.Byte((byte)oldValue.Length); t.Bytes(oldValue); });

    public void Error(int number, byte severity, string message) =>
        Sized(0xAA, t =>
        {
            t.Int(number); t.Byte(1); t.Byte(severity);
            // The error state is always 1, the procedure name is always empty and the line number
            // is always 1, whereas SQL Server reports the real state, procedure and line of the
            // failing statement, and also sends its own server name.
            t.USVarChar(message); t.BVarChar("SqlServerStandIn"); t.BVarChar(""); t.Int(1);
        });

    public void Done(byte token, ushort status, long rowCount, ushort command = 0xC1)
    {
        Byte(token); UShort(status); UShort(command); Long(rowCount);
    }

    public void TypeInfo(TypeInfo info)
    {
        Byte(info.Type);
        switch (info.Type)
        {
            case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.DateTimN: Byte((byte)info.Length); break;
            case TdsType.TimeN: Byte(info.Scale); break;
            case TdsType.DecimalN: case TdsType.NumericN: Byte((byte)info.Length); Byte(info.Precision); Byte(info.Scale); break;
            case TdsType.NVarChar: case TdsType.BigVarChar: UShort(info.Length); Bytes(Collation); break;
            case TdsType.BigVarBinary: UShort(info.Length); break;
            // Only these column types can be described here; any other type throws, whereas SQL
            // Server can return columns of every type it supports.
            default: throw new NotSupportedException($"TDS type 0x{info.Type:X2} is not written by this stand-in");
        }
    }

    /// <summary>Writes a value in the given type; null as the type's null.</summary>
    public void Value(TypeInfo info, object? value)
    {
        var isNull = value == null || value is DBNull;
        switch (info.Type)
        {
            case TdsType.IntN:
                if (isNull) { Byte(0); break; }
                Byte((byte)info.Length);
                var l = Convert.ToInt64(value);
                if (info.Length == 1) Byte((byte)l);
                else if (info.Length == 2) UShort((short)l);
                else if (info.Length == 4) Int((int)l);
                else Long(l);
                break;
            case TdsType.BitN:
                if (isNull) { Byte(0); break; }
                Byte(1); Byte((byte)(Convert.ToBoolean(value) ? 1 : 0));
                break;
            case TdsType.FltN:
                if (isNull) { Byte(0); break; }
                Byte((byte)info.Length);
                if (info.Length == 4) Int(BitConverter.SingleToInt32Bits(Convert.ToSingle(value)));
                else Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(value)));
                break;
            case TdsType.DateTimN:
                if (isNull) { Byte(0); break; }
                var date = Convert.ToDateTime(value);
                var start = new DateTime(1900, 1, 1);
                Byte(8);
                Int((date.Date - start).Days);
                Int((int)Math.Round((date - date.Date).Ticks / (10_000_000.0 / 300)));
                break;
            case TdsType.TimeN:
                if (isNull) { Byte(0); break; }
                var units = ((TimeSpan)value!).Ticks / (long)Math.Pow(10, 7 - info.Scale);
                var size = info.Scale <= 2 ? 3 : info.Scale <= 4 ? 4 : 5;
                Byte((byte)size);
                for (var i = 0; i < size; i++) Byte((byte)(units >> (8 * i)));
                break;
            case TdsType.DecimalN:
            case TdsType.NumericN:
                if (isNull) { Byte(0); break; }
                var scaled = decimal.Round(Convert.ToDecimal(value) * (decimal)Math.Pow(10, info.Scale));
                var magnitude = new System.Numerics.BigInteger(Math.Abs(scaled)).ToByteArray(isUnsigned: true);
                var body = new byte[info.Length - 1];
                Array.Copy(magnitude, body, Math.Min(magnitude.Length, body.Length));
                Byte((byte)info.Length); Byte((byte)(scaled < 0 ? 0 : 1)); Bytes(body);
                break;
            default:
                byte[]? bytes = isNull ? null : info.Type switch
                {
                    TdsType.NVarChar => Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!),
                    TdsType.BigVarChar => Encoding.Latin1.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!),
                    _ => value as byte[] ?? Encoding.UTF8.GetBytes(value!.ToString()!),
                };
                if (info.IsPlp)
                {
                    if (bytes == null) { Long(-1); break; }
                    Long(bytes.Length);
                    if (bytes.Length > 0) { Int(bytes.Length); Bytes(bytes); }
                    Int(0);
                }
                else
                {
                    if (bytes == null) { UShort(0xFFFF); break; }
                    if (bytes.Length > info.Length) bytes = bytes[..info.Length];
                    UShort(bytes.Length); Bytes(bytes);
                }
                break;
        }
    }
}
