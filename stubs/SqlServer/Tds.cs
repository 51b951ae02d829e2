// TDS wire format for the SQL Server stand-in: messages split into packets, tokens, and the
// TYPE_INFO / value encodings of the data types that the project's calls send and read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A whole TDS message: its type, the status of its first packet and its data.</summary>
    sealed class TdsMessage
    {
        public byte Type;
        public byte Status;
        public byte[] Data;
    }

    /// <summary>Reads and writes TDS messages, each made of packets up to the packet size.</summary>
    sealed class TdsStream
    {
        public const int PacketSize = 4096;
        private readonly Stream stream;
        private byte packetId;

        public TdsStream(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>The next whole message, or null at the end of the stream.</summary>
        public TdsMessage Read()
        {
            MemoryStream data = new MemoryStream();
            TdsMessage message = null;
            byte[] header = new byte[8];
            while (true)
            {
                if (!Fill(header)) return null;
                if (message == null) message = new TdsMessage { Type = header[0], Status = header[1] };
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!Fill(body)) return null;
                data.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0)
                {
                    message.Data = data.ToArray();
                    return message;
                }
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
                // The SPID and window bytes are always 0, whereas SQL Server puts the session id
                // in the SPID field.
                stream.Write(new byte[] { type, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, ++packetId, 0 }, 0, 8);
                stream.Write(data, offset, chunk);
                offset += chunk;
            } while (offset < data.Length);
            stream.Flush();
        }
    }

    /// <summary>A TDS data type as TYPE_INFO describes it.</summary>
    sealed class TdsType
    {
        public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DateTimeN = 0x6F, NumericN = 0x6C, Guid = 0x24,
            NVarChar = 0xE7, BigVarChar = 0xA7, BigVarBinary = 0xA5, Image = 0x22;

        /// <summary>Latin1_General_CI_AS.</summary>
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        /// <summary>Code page 1252 of DefaultCollation, the collation that the stand-in hands out and varchar values come in.</summary>
        private static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252);

        public byte Type;
        public int MaxLength;
        public byte Precision, Scale;
        public byte[] Collation = DefaultCollation;

        /// <summary>Values of nvarchar(max), varchar(max) and varbinary(max) come in chunks (PLP).</summary>
        private bool Plp
        {
            get { return MaxLength == 0xFFFF && (Type == NVarChar || Type == BigVarChar || Type == BigVarBinary); }
        }

        /// <summary>nvarchar, varchar, varbinary and image: values with a length of two or four bytes, or PLP.</summary>
        private bool VariableLength
        {
            get { return Type == NVarChar || Type == BigVarChar || Type == BigVarBinary || Type == Image; }
        }

        public static TdsType Of(byte type, int maxLength)
        {
            TdsType t = new TdsType();
            t.Type = type;
            t.MaxLength = maxLength;
            return t;
        }

        public static TdsType Read(BinaryReader r)
        {
            TdsType t = new TdsType();
            t.Type = r.ReadByte();
            switch (t.Type)
            {
                case IntN:
                case BitN:
                case FltN:
                case DateTimeN:
                case Guid:
                    t.MaxLength = r.ReadByte();
                    break;
                case NumericN:
                    t.MaxLength = r.ReadByte();
                    t.Precision = r.ReadByte();
                    t.Scale = r.ReadByte();
                    break;
                case NVarChar:
                case BigVarChar:
                    t.MaxLength = r.ReadUInt16();
                    t.Collation = r.ReadBytes(5);
                    break;
                case BigVarBinary:
                    t.MaxLength = r.ReadUInt16();
                    break;
                case Image:
                    t.MaxLength = r.ReadInt32();
                    break;
                // Types outside this list, such as date, datetime2 or money, are refused here,
                // while SQL Server accepts them.
                default:
                    throw new InvalidDataException("Type 0x" + t.Type.ToString("X2") + " is not supported.");
            }
            return t;
        }

        public void Write(BinaryWriter w)
        {
            w.Write(Type);
            switch (Type)
            {
                case NumericN:
                    w.Write((byte)MaxLength);
                    w.Write(Precision);
                    w.Write(Scale);
                    break;
                case NVarChar:
                case BigVarChar:
                    w.Write((ushort)MaxLength);
                    w.Write(Collation);
                    break;
                case BigVarBinary:
                    w.Write((ushort)MaxLength);
                    break;
                case Image:
                    w.Write(MaxLength);
                    break;
                default:
                    w.Write((byte)MaxLength);
                    break;
            }
        }

        private static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        public object ReadValue(BinaryReader r)
        {
            if (VariableLength)
            {
                byte[] bytes;
                if (Plp)
                {
                    bytes = ReadPlp(r);
                }
                else if (Type == Image)
                {
                    int len = r.ReadInt32();
                    bytes = len == -1 ? null : r.ReadBytes(len);
                }
                else
                {
                    int len = r.ReadUInt16();
                    bytes = len == 0xFFFF ? null : r.ReadBytes(len);
                }
                if (bytes == null || Type == BigVarBinary || Type == Image) return bytes;
                // varchar text is always decoded as code page 1252, whatever collation came with
                // the value. SQL Server uses the code page of that collation.
                return (Type == NVarChar ? Encoding.Unicode : Ansi).GetString(bytes);
            }
            int length = r.ReadByte();
            if (length == 0) return null;
            switch (Type)
            {
                case IntN:
                    if (length == 2) return r.ReadInt16();
                    if (length == 4) return r.ReadInt32();
                    return r.ReadInt64();
                case BitN:
                    return r.ReadByte() != 0;
                case FltN:
                    // This always reads eight bytes. SQL Server also sends FLTN values with a
                    // length of 4, for the real type.
                    return r.ReadDouble();
                case DateTimeN:
                    // This is always the eight-byte datetime layout of days and 1/300-second
                    // ticks. SQL Server also sends DATETIMN values with a length of 4, for
                    // smalldatetime.
                    return Base1900.AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() / 0.3));
                case NumericN:
                {
                    bool positive = r.ReadByte() == 1;
                    int[] bits = new int[4];
                    for (int i = 0; i < (length - 1) / 4; i++) bits[i] = r.ReadInt32();
                    return new decimal(bits[0], bits[1], bits[2], !positive, Scale);
                }
                default:
                    return new System.Guid(r.ReadBytes(16));
            }
        }

        private static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            MemoryStream data = new MemoryStream();
            for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
            {
                byte[] bytes = r.ReadBytes(chunk);
                data.Write(bytes, 0, bytes.Length);
            }
            return data.ToArray();
        }

        public void WriteValue(BinaryWriter w, object value)
        {
            if (value is DBNull) value = null;
            if (VariableLength)
            {
                byte[] bytes = value == null ? null : value as byte[] ?? (Type == BigVarChar ? Ansi : Encoding.Unicode).GetBytes(Sql.ToText(value));
                if (Plp)
                {
                    if (bytes == null)
                    {
                        w.Write(ulong.MaxValue);
                        return;
                    }
                    w.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                    {
                        w.Write(bytes.Length);
                        w.Write(bytes);
                    }
                    w.Write(0);
                }
                else if (Type == Image)
                {
                    w.Write(bytes == null ? -1 : bytes.Length);
                    if (bytes != null) w.Write(bytes);
                }
                else
                {
                    w.Write((ushort)(bytes == null ? 0xFFFF : bytes.Length));
                    if (bytes != null) w.Write(bytes);
                }
                return;
            }
            if (value == null)
            {
                w.Write((byte)0);
                return;
            }
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (Type)
            {
                case IntN:
                {
                    long v = value is bool ? ((bool)value ? 1 : 0) : System.Convert.ToInt64(value, inv);
                    w.Write((byte)MaxLength);
                    if (MaxLength == 2) w.Write((short)v);
                    else if (MaxLength == 4) w.Write((int)v);
                    else w.Write(v);
                    return;
                }
                case BitN:
                    w.Write((byte)1);
                    w.Write((byte)(Sql.ToBool(value) ? 1 : 0));
                    return;
                case FltN:
                    w.Write((byte)8);
                    w.Write(System.Convert.ToDouble(value, inv));
                    return;
                case DateTimeN:
                {
                    DateTime d = Sql.ToDate(value);
                    long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                    int days = (d.Date - Base1900).Days;
                    if (ticks >= 25920000)
                    {
                        days++;
                        ticks = 0;
                    }
                    w.Write((byte)8);
                    w.Write(days);
                    w.Write((uint)ticks);
                    return;
                }
                case NumericN:
                {
                    decimal d = Math.Round(System.Convert.ToDecimal(value, inv), Scale);
                    decimal unscaled = Math.Abs(d);
                    for (int i = 0; i < Scale; i++) unscaled *= 10;
                    int[] bits = decimal.GetBits(decimal.Truncate(unscaled));
                    // This always writes the 17-byte form, whatever the precision. SQL Server
                    // sends 5, 9, 13 or 17 bytes depending on the precision.
                    w.Write((byte)17);
                    w.Write((byte)(d < 0 ? 0 : 1));
                    w.Write(bits[0]);
                    w.Write(bits[1]);
                    w.Write(bits[2]);
                    w.Write(0);
                    return;
                }
                default:
                    w.Write((byte)16);
                    w.Write((value is System.Guid ? (System.Guid)value : System.Guid.Parse(Sql.ToText(value))).ToByteArray());
                    return;
            }
        }
    }

    /// <summary>A result column.</summary>
    sealed class Column
    {
        public readonly string Name;
        public readonly TdsType Type;
        public readonly bool Identity;

        public Column(string name, TdsType type, bool identity)
        {
            Name = name;
            Type = type;
            Identity = identity;
        }
    }

    /// <summary>Builds the token stream of one response.</summary>
    sealed class TokenWriter
    {
        public const byte DoneToken = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        public const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttention = 0x20;
        private readonly MemoryStream buffer = new MemoryStream();
        public readonly BinaryWriter W;

        public TokenWriter()
        {
            W = new BinaryWriter(buffer, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }

        public void BVarChar(string s)
        {
            W.Write((byte)s.Length);
            W.Write(Encoding.Unicode.GetBytes(s));
        }

        public void USVarChar(string s)
        {
            W.Write((ushort)s.Length);
            W.Write(Encoding.Unicode.GetBytes(s));
        }

        public void Error(int number, byte state, byte severity, string message)
        {
            TokenWriter t = new TokenWriter();
            t.W.Write(number);
            t.W.Write(state);
            t.W.Write(severity);
            t.USVarChar(message);
            // The server name here is the host's machine name, the procedure name is empty and the
            // line number is always 1, unlike SQL Server, which reports where the error arose.
            t.BVarChar(Environment.MachineName);
            t.BVarChar("");
            t.W.Write(1);
            byte[] body = t.ToArray();
            W.Write((byte)0xAA);
            W.Write((ushort)body.Length);
            W.Write(body);
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            W.Write((byte)0xE3);
            W.Write((ushort)(3 + newValue.Length + oldValue.Length));
            W.Write(type);
            W.Write((byte)newValue.Length);
            W.Write(newValue);
            W.Write((byte)oldValue.Length);
            W.Write(oldValue);
        }

        /// <summary>An ENVCHANGE whose values are B_VARCHARs.</summary>
        public void EnvChange(byte type, string newValue, string oldValue)
        {
            W.Write((byte)0xE3);
            W.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
            W.Write(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void LoginAck(string program, byte[] version)
        {
            TokenWriter t = new TokenWriter();
            t.W.Write((byte)1);
            // TDS 7.4 is always acknowledged, whatever TDS version the client's login asked for.
            t.W.Write(new byte[] { 0x74, 0, 0, 4 });
            t.BVarChar(program);
            t.W.Write(version);
            byte[] body = t.ToArray();
            W.Write((byte)0xAD);
            W.Write((ushort)body.Length);
            W.Write(body);
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            W.Write(token);
            W.Write(status);
            W.Write(command);
            W.Write(count);
        }

        public void ColMetadata(IList<Column> columns)
        {
            W.Write((byte)0x81);
            W.Write((ushort)columns.Count);
            foreach (Column c in columns)
            {
                W.Write(0u);
                // Every column gets the same fixed flags apart from identity, including being
                // nullable, and user type 0. SQL Server sets these from the column's definition.
                W.Write((ushort)(0x01 | 0x08 | (c.Identity ? 0x10 : 0)));
                c.Type.Write(W);
                BVarChar(c.Name);
            }
        }

        public void Row(IList<Column> columns, object[] values)
        {
            W.Write((byte)0xD1);
            for (int i = 0; i < columns.Count; i++) columns[i].Type.WriteValue(W, values[i]);
        }

        public void ReturnStatus(int value)
        {
            W.Write((byte)0x79);
            W.Write(value);
        }

        public void ReturnValue(ushort ordinal, string name, TdsType type, object value)
        {
            W.Write((byte)0xAC);
            W.Write(ordinal);
            BVarChar(name);
            W.Write((byte)1);
            W.Write(0u);
            W.Write((ushort)0);
            type.Write(W);
            type.WriteValue(W, value);
        }
    }
}
