// Stand-in for SQL Server: the TDS token stream it writes (COLMETADATA, ROW, DONE, ERROR, ENVCHANGE,
// LOGINACK) and the typed RPC parameter values it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServer
{
    internal enum SqlType
    {
        Int,
        UniqueIdentifier,
        DateTime,
        NVarChar,
        VarChar,
        NVarCharMax
    }

    internal class Column
    {
        public Column(string name, SqlType type, int length = 0, bool nullable = true)
        {
            Name = name;
            Type = type;
            Length = length;
            Nullable = nullable;
        }

        public string Name { get; }
        public SqlType Type { get; }
        public int Length { get; }
        public bool Nullable { get; }
    }

    internal class ResultSet
    {
        public ResultSet(params Column[] columns)
        {
            Columns = columns;
        }

        public Column[] Columns { get; }
        public List<object[]> Rows { get; } = new List<object[]>();
    }

    /// <summary>
    /// One executed statement: its result set (null for a write) and the rows it counted.
    /// </summary>
    internal class Statement
    {
        public const ushort Select = 0xC1, Insert = 0xC3, Delete = 0xC4, Update = 0xC5;

        public Statement(ResultSet result)
        {
            Result = result;
            Count = result.Rows.Count;
            Command = Select;
        }

        public Statement(ushort command, long count)
        {
            Command = command;
            Count = count;
        }

        public ResultSet Result { get; }
        public long Count { get; }
        public ushort Command { get; }
    }

    internal class Parameter
    {
        public Parameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    /// <summary>
    /// A server error sent back to the client as an ERROR token.
    /// </summary>
    internal class TdsException : Exception
    {
        public TdsException(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }

    internal class TokenWriter
    {
        public const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        // Latin1_General CI AS, LCID 0x0409, sort id 52 (code page 1252).
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        private MemoryStream _buffer = new MemoryStream();
        private BinaryWriter _writer;

        public TokenWriter()
        {
            _writer = new BinaryWriter(_buffer);
        }

        public byte[] ToArray() => _buffer.ToArray();

        public void Clear()
        {
            _buffer = new MemoryStream();
            _writer = new BinaryWriter(_buffer);
        }

        public void WriteColumnMetadata(Column[] columns)
        {
            _writer.Write((byte)0x81);
            _writer.Write((ushort)columns.Length);
            foreach (var column in columns)
            {
                _writer.Write(0u);
                _writer.Write((ushort)(column.Nullable ? 0x01 : 0x00));
                switch (column.Type)
                {
                    case SqlType.Int: WriteTypeInfo(column.Nullable, 0x26, 0x38, 4); break;
                    case SqlType.UniqueIdentifier: WriteTypeInfo(true, 0x24, 0, 16); break;
                    case SqlType.DateTime: WriteTypeInfo(column.Nullable, 0x6F, 0x3D, 8); break;
                    case SqlType.NVarChar: WriteStringTypeInfo(0xE7, column.Length * 2); break;
                    case SqlType.VarChar: WriteStringTypeInfo(0xA7, column.Length); break;
                    case SqlType.NVarCharMax: WriteStringTypeInfo(0xE7, 0xFFFF); break;
                }
                WriteBVarChar(column.Name);
            }
        }

        public void WriteRow(Column[] columns, object[] values)
        {
            _writer.Write((byte)0xD1);
            for (var i = 0; i < columns.Length; i++)
            {
                var value = values[i];
                var fixedLength = !columns[i].Nullable && (columns[i].Type == SqlType.Int || columns[i].Type == SqlType.DateTime);
                switch (columns[i].Type)
                {
                    case SqlType.Int: WriteFixed(value == null ? null : BitConverter.GetBytes(Convert.ToInt32(value)), fixedLength); break;
                    case SqlType.UniqueIdentifier: WriteFixed(((Guid?)value)?.ToByteArray(), fixedLength); break;
                    case SqlType.DateTime: WriteFixed(value == null ? null : DateTimeBytes((DateTime)value), fixedLength); break;
                    case SqlType.NVarChar: WriteShortString(value == null ? null : Encoding.Unicode.GetBytes((string)value)); break;
                    case SqlType.VarChar: WriteShortString(value == null ? null : Ansi.GetBytes((string)value)); break;
                    case SqlType.NVarCharMax: WritePlp(value == null ? null : Encoding.Unicode.GetBytes((string)value)); break;
                }
            }
        }

        public void WriteDone(byte token, ushort status, ushort command, long count)
        {
            _writer.Write(token);
            _writer.Write(status);
            _writer.Write(command);
            _writer.Write(count);
        }

        public void WriteReturnStatus(int status)
        {
            _writer.Write((byte)0x79);
            _writer.Write(status);
        }

        public void WriteError(int number, byte severity, string message)
        {
            var body = new TokenWriter();
            body._writer.Write(number);
            body._writer.Write((byte)1);
            body._writer.Write(severity);
            body._writer.Write((ushort)message.Length);
            body._writer.Write(Encoding.Unicode.GetBytes(message));
            body.WriteBVarChar("SqlServer");
            body.WriteBVarChar("");
            // The line number is always 1 and the server name written above is fixed, whereas SQL
            // Server reports its own instance name and the line of the failing statement.
            body._writer.Write(1);
            WriteToken(0xAA, body.ToArray());
        }

        public void WriteEnvChange(byte type, string newValue, string oldValue)
        {
            var body = new TokenWriter();
            body._writer.Write(type);
            body.WriteBVarChar(newValue);
            body.WriteBVarChar(oldValue);
            WriteToken(0xE3, body.ToArray());
        }

        public void WriteEnvChange(byte type, byte[] newValue)
        {
            var body = new List<byte> { type, (byte)newValue.Length };
            body.AddRange(newValue);
            body.Add(0);
            WriteToken(0xE3, body.ToArray());
        }

        public void WriteLoginAck()
        {
            var body = new TokenWriter();
            body._writer.Write((byte)1);
            body._writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            body.WriteBVarChar("Microsoft SQL Server");
            body._writer.Write(new byte[] { 14, 0, 0x0C, 0x1C });
            WriteToken(0xAD, body.ToArray());
        }

        private void WriteToken(byte token, byte[] body)
        {
            _writer.Write(token);
            _writer.Write((ushort)body.Length);
            _writer.Write(body);
        }

        /// <summary>
        /// Nullable columns take the variable-length type (INTN, DATETIMN, GUIDN), NOT NULL ones
        /// the fixed-length type, whose values carry no length byte.
        /// </summary>
        private void WriteTypeInfo(bool nullable, byte variableType, byte fixedType, byte length)
        {
            _writer.Write(nullable ? variableType : fixedType);
            if (nullable)
                _writer.Write(length);
        }

        private void WriteStringTypeInfo(byte type, int maxLength)
        {
            _writer.Write(type);
            _writer.Write((ushort)maxLength);
            _writer.Write(Collation);
        }

        private void WriteBVarChar(string value)
        {
            _writer.Write((byte)value.Length);
            _writer.Write(Encoding.Unicode.GetBytes(value));
        }

        private void WriteFixed(byte[] bytes, bool fixedLength)
        {
            if (!fixedLength)
                _writer.Write((byte)(bytes?.Length ?? 0));
            if (bytes != null)
                _writer.Write(bytes);
        }

        private void WriteShortString(byte[] bytes)
        {
            _writer.Write(bytes == null ? (ushort)0xFFFF : (ushort)bytes.Length);
            if (bytes != null)
                _writer.Write(bytes);
        }

        private void WritePlp(byte[] bytes)
        {
            if (bytes == null)
            {
                _writer.Write(ulong.MaxValue);
                return;
            }
            _writer.Write((ulong)bytes.Length);
            if (bytes.Length > 0)
            {
                _writer.Write(bytes.Length);
                _writer.Write(bytes);
            }
            _writer.Write(0);
        }

        /// <summary>
        /// datetime: days since 1900-01-01, then the time of day in 1/300 seconds.
        /// </summary>
        private static byte[] DateTimeBytes(DateTime value)
        {
            var days = (value.Date - BaseDate).Days;
            var ticks = (uint)Math.Round(value.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
            var bytes = new byte[8];
            BitConverter.GetBytes(days).CopyTo(bytes, 0);
            BitConverter.GetBytes(ticks).CopyTo(bytes, 4);
            return bytes;
        }

        public static DateTime ReadDateTime(byte[] bytes, int offset) =>
            BaseDate.AddDays(BitConverter.ToInt32(bytes, offset)).AddTicks((long)Math.Round(BitConverter.ToUInt32(bytes, offset + 4) * (double)TimeSpan.TicksPerSecond / 300));
    }

    /// <summary>
    /// Reads a request payload: integers, UCS-2 text and TYPE_INFO-prefixed parameter values.
    /// </summary>
    internal class TdsReader
    {
        private readonly byte[] _data;
        private int _position;

        public TdsReader(byte[] data, int position)
        {
            _data = data;
            _position = position;
        }

        public bool AtEnd => _position >= _data.Length;

        public byte Peek() => _data[_position];

        public byte U8() => _data[_position++];

        public ushort U16()
        {
            _position += 2;
            return BitConverter.ToUInt16(_data, _position - 2);
        }

        private uint U32()
        {
            _position += 4;
            return BitConverter.ToUInt32(_data, _position - 4);
        }

        public string Unicode(int characters) => Encoding.Unicode.GetString(Bytes(characters * 2));

        private byte[] Bytes(int count)
        {
            var bytes = new byte[count];
            Buffer.BlockCopy(_data, _position, bytes, 0, count);
            _position += count;
            return bytes;
        }

        public object Value()
        {
            var type = U8();
            switch (type)
            {
                case 0x26:
                case 0x24:
                case 0x6F:
                    U8();
                    var length = U8();
                    if (length == 0)
                        return null;
                    var bytes = Bytes(length);
                    if (type == 0x24)
                        return new Guid(bytes);
                    if (type == 0x6F)
                        return TokenWriter.ReadDateTime(bytes, 0);
                    return length == 8 ? BitConverter.ToInt64(bytes, 0) : (object)BitConverter.ToInt32(bytes, 0);
                case 0xE7:
                case 0xA7:
                    var maxLength = U16();
                    // The five collation bytes are skipped, so BIGVARCHAR text is always decoded
                    // as code page 1252, whereas SQL Server decodes it by the collation the client
                    // sent.
                    Bytes(5);
                    var text = maxLength == 0xFFFF ? ReadPlp() : ReadShortBytes();
                    if (text == null)
                        return null;
                    return type == 0xE7 ? Encoding.Unicode.GetString(text) : TokenWriter.Ansi.GetString(text);
                // Types other than INTN, GUID, DATETIMN, NVARCHAR and BIGVARCHAR, such as bit,
                // decimal, varbinary or datetime2, fail here with error 8016, whereas SQL Server
                // accepts them.
                default:
                    throw new TdsException(8016, $"The stand-in does not read parameters of TDS type 0x{type:X2}.");
            }
        }

        private byte[] ReadShortBytes()
        {
            var length = U16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] ReadPlp()
        {
            var total = BitConverter.ToUInt64(_data, _position);
            _position += 8;
            if (total == ulong.MaxValue)
                return null;
            var result = new MemoryStream();
            uint chunk;
            while ((chunk = U32()) != 0)
            {
                var bytes = Bytes((int)chunk);
                result.Write(bytes, 0, bytes.Length);
            }
            return result.ToArray();
        }
    }
}
