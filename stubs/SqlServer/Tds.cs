// TDS wire format for the SQL Server stand-in: messages split into packets, tokens, and the
// TYPE_INFO / value encodings of the data types that the stand-in reads and writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads and writes TDS messages, each made of packets up to the packet size.</summary>
sealed class TdsStream(Stream stream)
{
    public const int PacketSize = 4096;
    private byte packetId;

    /// <summary>The next whole message, or null at the end of the stream.</summary>
    public (byte Type, byte Status, byte[] Data)? Read()
    {
        var data = new MemoryStream();
        byte type = 0, status = 0;
        var header = new byte[8];
        bool first = true;
        while (true)
        {
            if (!Fill(header)) return null;
            if (first) { type = header[0]; status = header[1]; first = false; }
            var body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!Fill(body)) return null;
            data.Write(body);
            if ((header[1] & 1) != 0) return (type, status, data.ToArray());
        }
    }

    private bool Fill(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    public void Write(byte type, byte[] data)
    {
        int offset = 0;
        do
        {
            int chunk = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + chunk == data.Length;
            int length = chunk + 8;
            stream.Write([type, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, ++packetId, 0]);
            stream.Write(data, offset, chunk);
            offset += chunk;
        } while (offset < data.Length);
        stream.Flush();
    }
}

/// <summary>A TDS data type as TYPE_INFO describes it.</summary>
sealed class TdsType
{
    public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DateTimeN = 0x6F, MoneyN = 0x6E, DecimalN = 0x6A,
        NumericN = 0x6C, Guid = 0x24, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B,
        BigVarChar = 0xA7, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF, BigVarBinary = 0xA5, BigBinary = 0xAD,
        Text = 0x23, NText = 0x63, Image = 0x22, Xml = 0xF1;

    /// <summary>Latin1_General_CI_AS.</summary>
    public static readonly byte[] DefaultCollation = [0x09, 0x04, 0xD0, 0x00, 0x34];

    public byte Type;
    public int MaxLength;
    public byte Precision, Scale;
    public byte[] Collation = DefaultCollation;
    public bool Plp => MaxLength == 0xFFFF && Type is BigVarChar or BigChar or NVarChar or NChar or BigVarBinary or BigBinary || Type == Xml;
    private bool IsChar => Type is BigVarChar or BigChar or NVarChar or NChar or Text or NText;
    private bool IsUnicode => Type is NVarChar or NChar or NText or Xml;
    private bool UShortLength => Type is BigVarChar or BigChar or NVarChar or NChar or BigVarBinary or BigBinary;
    private bool LongLength => Type is Text or NText or Image;

    public static TdsType Of(byte type, int maxLength, byte precision = 0, byte scale = 0) =>
        new() { Type = type, MaxLength = maxLength, Precision = precision, Scale = scale };

    /// <summary>Fixed-length types (INT4, BIT, ...) read as their nullable twins.</summary>
    private static readonly Dictionary<byte, (byte, int)> Fixed = new()
    {
        [0x30] = (IntN, 1), [0x34] = (IntN, 2), [0x38] = (IntN, 4), [0x7F] = (IntN, 8), [0x32] = (BitN, 1),
        [0x3B] = (FltN, 4), [0x3E] = (FltN, 8), [0x3D] = (DateTimeN, 8), [0x3A] = (DateTimeN, 4),
        [0x3C] = (MoneyN, 8), [0x7A] = (MoneyN, 4), [0x1F] = (IntN, 0),
    };

    public static TdsType Read(BinaryReader r, out bool isFixed)
    {
        byte type = r.ReadByte();
        isFixed = Fixed.TryGetValue(type, out var f);
        if (isFixed) return Of(f.Item1, f.Item2);
        var t = new TdsType { Type = type };
        switch (type)
        {
            case IntN: case BitN: case FltN: case DateTimeN: case MoneyN: case Guid:
                t.MaxLength = r.ReadByte(); break;
            case DecimalN: case NumericN:
                t.MaxLength = r.ReadByte(); t.Precision = r.ReadByte(); t.Scale = r.ReadByte(); break;
            case DateN: break;
            case TimeN: case DateTime2N: case DateTimeOffsetN:
                t.Scale = r.ReadByte(); break;
            case Xml:
                if (r.ReadByte() != 0) throw new InvalidDataException("XML schema collections are not supported.");
                t.MaxLength = 0xFFFF; break;
            default:
                if (t.UShortLength) t.MaxLength = r.ReadUInt16();
                else if (t.LongLength) t.MaxLength = r.ReadInt32();
                else throw new InvalidDataException($"Type 0x{type:X2} is not supported.");
                if (t.IsChar) t.Collation = r.ReadBytes(5);
                break;
        }
        return t;
    }

    public void Write(BinaryWriter w)
    {
        w.Write(Type);
        switch (Type)
        {
            case IntN: case BitN: case FltN: case DateTimeN: case MoneyN: case Guid:
                w.Write((byte)MaxLength); break;
            case DecimalN: case NumericN:
                w.Write((byte)MaxLength); w.Write(Precision); w.Write(Scale); break;
            case DateN: break;
            case TimeN: case DateTime2N: case DateTimeOffsetN: w.Write(Scale); break;
            case Xml: w.Write((byte)0); break;
            default:
                if (UShortLength) w.Write((ushort)MaxLength); else w.Write(MaxLength);
                if (IsChar) w.Write(Collation);
                break;
        }
    }

    private static readonly DateTime Base1900 = new(1900, 1, 1);

    public object ReadValue(BinaryReader r, bool isFixed)
    {
        if (UShortLength || Type == Xml || LongLength)
        {
            byte[] bytes;
            if (Plp) bytes = ReadPlp(r);
            else
            {
                int len = LongLength ? r.ReadInt32() : r.ReadUInt16();
                bytes = len == -1 || (!LongLength && len == 0xFFFF) ? null : r.ReadBytes(len);
            }
            if (bytes == null) return null;
            if (Type is BigVarBinary or BigBinary or Image) return bytes;
            return (IsUnicode ? Encoding.Unicode : Encoding.Latin1).GetString(bytes);
        }
        int length = isFixed ? MaxLength : r.ReadByte();
        if (length == 0) return null;
        switch (Type)
        {
            case IntN:
                return length switch { 1 => (long)r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() };
            case BitN: return r.ReadByte() != 0;
            case FltN: return length == 4 ? r.ReadSingle() : r.ReadDouble();
            case MoneyN:
                return length == 4 ? r.ReadInt32() / 10000m : (((long)r.ReadInt32() << 32) | r.ReadUInt32()) / 10000m;
            case DateTimeN:
                if (length == 4) return Base1900.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                return Base1900.AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() / 0.3));
            case DecimalN: case NumericN:
            {
                bool positive = r.ReadByte() == 1;
                var bits = new int[4];
                for (int i = 0; i < (length - 1) / 4; i++) bits[i] = r.ReadInt32();
                var d = new decimal(bits[0], bits[1], bits[2], !positive, Scale);
                return d;
            }
            case Guid: return new System.Guid(r.ReadBytes(16));
            case DateN: return ReadDate(r);
            case TimeN: case DateTime2N: case DateTimeOffsetN:
            {
                int timeLength = Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;
                var tb = r.ReadBytes(timeLength);
                long ticks = 0;
                for (int i = timeLength - 1; i >= 0; i--) ticks = (ticks << 8) | tb[i];
                ticks *= (long)Math.Pow(10, 7 - Scale);
                if (Type == TimeN) return new TimeSpan(ticks);
                var value = ReadDate(r).AddTicks(ticks);
                if (Type == DateTimeOffsetN) r.ReadInt16();
                return value;
            }
        }
        throw new InvalidDataException($"Type 0x{Type:X2} is not supported.");
    }

    private static DateTime ReadDate(BinaryReader r)
    {
        var b = r.ReadBytes(3);
        return DateTime.MinValue.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
    }

    private static byte[] ReadPlp(BinaryReader r)
    {
        ulong total = r.ReadUInt64();
        if (total == ulong.MaxValue) return null;
        var data = new MemoryStream();
        for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32()) data.Write(r.ReadBytes(chunk));
        return data.ToArray();
    }

    public void WriteValue(BinaryWriter w, object value)
    {
        if (value is DBNull) value = null;
        if (UShortLength || Type == Xml || LongLength)
        {
            byte[] bytes = value == null ? null : value as byte[] ?? (IsUnicode ? Encoding.Unicode : Encoding.Latin1).GetBytes(Sql.ToText(value));
            if (Plp)
            {
                if (bytes == null) { w.Write(ulong.MaxValue); return; }
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                w.Write(0);
            }
            else if (LongLength) { w.Write(bytes == null ? -1 : bytes.Length); if (bytes != null) w.Write(bytes); }
            else { w.Write((ushort)(bytes == null ? 0xFFFF : bytes.Length)); if (bytes != null) w.Write(bytes); }
            return;
        }
        if (value == null) { w.Write((byte)0); return; }
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        switch (Type)
        {
            case IntN:
            {
                long v = value is bool b ? (b ? 1 : 0) : System.Convert.ToInt64(value, inv);
                w.Write((byte)MaxLength);
                if (MaxLength == 1) w.Write((byte)v); else if (MaxLength == 2) w.Write((short)v); else if (MaxLength == 4) w.Write((int)v); else w.Write(v);
                return;
            }
            case BitN: w.Write((byte)1); w.Write((byte)(Sql.ToBool(value) ? 1 : 0)); return;
            case FltN:
                w.Write((byte)MaxLength);
                if (MaxLength == 4) w.Write(System.Convert.ToSingle(value, inv)); else w.Write(System.Convert.ToDouble(value, inv));
                return;
            case MoneyN:
            {
                long v = (long)Math.Round(System.Convert.ToDecimal(value, inv) * 10000m);
                w.Write((byte)MaxLength);
                if (MaxLength == 4) w.Write((int)v); else { w.Write((int)(v >> 32)); w.Write((uint)v); }
                return;
            }
            case DateTimeN:
            {
                var d = Sql.ToDate(value);
                if (MaxLength == 4)
                {
                    w.Write((byte)4); w.Write((ushort)(d.Date - Base1900).Days); w.Write((ushort)d.TimeOfDay.TotalMinutes);
                    return;
                }
                long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                int days = (d.Date - Base1900).Days;
                if (ticks >= 25920000) { days++; ticks = 0; }
                w.Write((byte)8); w.Write(days); w.Write((uint)ticks);
                return;
            }
            case DecimalN: case NumericN:
            {
                decimal d = Math.Round(System.Convert.ToDecimal(value, inv), Scale);
                decimal unscaled = Math.Abs(d);
                for (int i = 0; i < Scale; i++) unscaled *= 10;
                int[] bits = decimal.GetBits(decimal.Truncate(unscaled));
                w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1));
                w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                return;
            }
            case Guid:
                w.Write((byte)16); w.Write((value is System.Guid g ? g : System.Guid.Parse(Sql.ToText(value))).ToByteArray());
                return;
            case DateN:
            {
                int days = (Sql.ToDate(value).Date - DateTime.MinValue).Days;
                w.Write((byte)3); w.Write((byte)days); w.Write((byte)(days >> 8)); w.Write((byte)(days >> 16));
                return;
            }
            case DateTime2N:
            {
                var d = Sql.ToDate(value);
                int timeLength = Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;
                long t = d.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - Scale);
                int days = (d.Date - DateTime.MinValue).Days;
                w.Write((byte)(timeLength + 3));
                for (int i = 0; i < timeLength; i++) w.Write((byte)(t >> (8 * i)));
                w.Write((byte)days); w.Write((byte)(days >> 8)); w.Write((byte)(days >> 16));
                return;
            }
        }
        throw new InvalidDataException($"Type 0x{Type:X2} is not supported.");
    }
}

/// <summary>A result column.</summary>
sealed record Column(string Name, TdsType Type, bool Identity = false);

/// <summary>Builds the token stream of one response.</summary>
sealed class TokenWriter
{
    public const byte DoneToken = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    public const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttention = 0x20;
    private readonly MemoryStream buffer = new();
    public readonly BinaryWriter W;

    public TokenWriter() { W = new BinaryWriter(buffer, Encoding.Unicode); }

    public byte[] ToArray() => buffer.ToArray();

    public void BVarChar(string s) { W.Write((byte)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

    public void USVarChar(string s) { W.Write((ushort)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

    public void Error(int number, byte state, byte severity, string message, string proc = "")
    {
        var t = new TokenWriter();
        t.W.Write(number); t.W.Write(state); t.W.Write(severity); t.USVarChar(message);
        t.BVarChar(Environment.MachineName); t.BVarChar(proc); t.W.Write(1);
        var body = t.ToArray();
        W.Write((byte)0xAA); W.Write((ushort)body.Length); W.Write(body);
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        W.Write((byte)0xE3); W.Write((ushort)(3 + newValue.Length + oldValue.Length));
        W.Write(type); W.Write((byte)newValue.Length); W.Write(newValue); W.Write((byte)oldValue.Length); W.Write(oldValue);
    }

    /// <summary>An ENVCHANGE whose values are B_VARCHARs.</summary>
    public void EnvChange(byte type, string newValue, string oldValue)
    {
        W.Write((byte)0xE3); W.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
        W.Write(type); BVarChar(newValue); BVarChar(oldValue);
    }

    public void LoginAck(string program, byte[] version)
    {
        var t = new TokenWriter();
        t.W.Write((byte)1); t.W.Write(new byte[] { 0x74, 0, 0, 4 }); t.BVarChar(program); t.W.Write(version);
        var body = t.ToArray();
        W.Write((byte)0xAD); W.Write((ushort)body.Length); W.Write(body);
    }

    public void Done(byte token, ushort status, ushort command, long count)
    {
        W.Write(token); W.Write(status); W.Write(command); W.Write(count);
    }

    public void ColMetadata(IList<Column> columns)
    {
        W.Write((byte)0x81); W.Write((ushort)columns.Count);
        foreach (var c in columns)
        {
            W.Write(0u); W.Write((ushort)(0x01 | 0x08 | (c.Identity ? 0x10 : 0)));
            c.Type.Write(W); BVarChar(c.Name);
        }
    }

    public void Row(IList<Column> columns, object[] values)
    {
        W.Write((byte)0xD1);
        for (int i = 0; i < columns.Count; i++) columns[i].Type.WriteValue(W, values[i]);
    }

    public void ReturnStatus(int value) { W.Write((byte)0x79); W.Write(value); }

    public void ReturnValue(ushort ordinal, string name, TdsType type, object value)
    {
        W.Write((byte)0xAC); W.Write(ordinal); BVarChar(name); W.Write((byte)1); W.Write(0u); W.Write((ushort)0);
        type.Write(W); type.WriteValue(W, value);
    }
}
