// Stand-in for Microsoft SQL Server (TDS front end over MariaDB), used because SQL Server can't be had here.
// A TDS TYPE_INFO: reads and writes type descriptions and values of the types this stand-in handles.
using System;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    public sealed class TdsType
    {
        public const byte IntN = 0x26;
        public const byte BitN = 0x68;
        public const byte FltN = 0x6D;
        public const byte MoneyN = 0x6E;
        public const byte DecimalN = 0x6A;
        public const byte NumericN = 0x6C;
        public const byte DateTimeN = 0x6F;
        public const byte DateN = 0x28;
        public const byte TimeN = 0x29;
        public const byte DateTime2N = 0x2A;
        public const byte DateTimeOffsetN = 0x2B;
        public const byte Guid = 0x24;
        public const byte BigVarChar = 0xA7;
        public const byte BigChar = 0xAF;
        public const byte NVarChar = 0xE7;
        public const byte NChar = 0xEF;
        public const byte BigVarBinary = 0xA5;
        public const byte BigBinary = 0xAD;
        public const byte Text = 0x23;
        public const byte NText = 0x63;
        public const byte Image = 0x22;

        // Chinese_PRC_CI_AS: LCID 0x0804, case-insensitive, code page 936 for varchar values.
        public static readonly byte[] DefaultCollation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        public static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        public byte Type;
        public int MaxLength;
        public byte Precision;
        public byte Scale;
        public byte[] Collation = DefaultCollation;

        public bool IsPlp
        {
            get { return (Type == NVarChar || Type == BigVarChar || Type == BigVarBinary) && MaxLength == 0xFFFF; }
        }

        public static TdsType Int(int size)
        {
            return new TdsType { Type = IntN, MaxLength = size };
        }

        public static TdsType Simple(byte type, int maxLength)
        {
            return new TdsType { Type = type, MaxLength = maxLength };
        }

        public static TdsType Decimal(int precision, int scale)
        {
            precision = Math.Max(1, Math.Min(38, precision));
            scale = Math.Max(0, Math.Min(precision, scale));
            return new TdsType { Type = DecimalN, MaxLength = DecimalLength(precision), Precision = (byte)precision, Scale = (byte)scale };
        }

        public static TdsType NString(int chars)
        {
            return new TdsType { Type = NVarChar, MaxLength = chars > 4000 ? 0xFFFF : Math.Max(2, chars * 2) };
        }

        private static int DecimalLength(int precision)
        {
            return precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;
        }

        public static Encoding CollationEncoding(byte[] collation)
        {
            int lcid = collation == null ? 0 : collation[0] | (collation[1] << 8) | ((collation[2] & 0x0F) << 16);
            // Only these LCIDs map to their own code pages, and every other collation falls back
            // to code page 1252. SQL Server instead uses the code page of the collation actually
            // sent.
            switch (lcid)
            {
                case 0x0804:
                case 0x1004:
                    return Encoding.GetEncoding(936);
                case 0x0404:
                case 0x0C04:
                case 0x1404:
                    return Encoding.GetEncoding(950);
                default:
                    return Encoding.GetEncoding(1252);
            }
        }

        public static TdsType Read(BinaryReader r)
        {
            var t = new TdsType { Type = r.ReadByte() };
            switch (t.Type)
            {
                case 0x30: t.Type = IntN; t.MaxLength = 1; t.Fixed = true; break;
                case 0x34: t.Type = IntN; t.MaxLength = 2; t.Fixed = true; break;
                case 0x38: t.Type = IntN; t.MaxLength = 4; t.Fixed = true; break;
                case 0x7F: t.Type = IntN; t.MaxLength = 8; t.Fixed = true; break;
                case 0x32: t.Type = BitN; t.MaxLength = 1; t.Fixed = true; break;
                case 0x3B: t.Type = FltN; t.MaxLength = 4; t.Fixed = true; break;
                case 0x3E: t.Type = FltN; t.MaxLength = 8; t.Fixed = true; break;
                case 0x3D: t.Type = DateTimeN; t.MaxLength = 8; t.Fixed = true; break;
                case 0x3A: t.Type = DateTimeN; t.MaxLength = 4; t.Fixed = true; break;
                case 0x3C: t.Type = MoneyN; t.MaxLength = 8; t.Fixed = true; break;
                case 0x7A: t.Type = MoneyN; t.MaxLength = 4; t.Fixed = true; break;
                case IntN:
                case BitN:
                case FltN:
                case MoneyN:
                case DateTimeN:
                case Guid:
                    t.MaxLength = r.ReadByte();
                    break;
                case DecimalN:
                case NumericN:
                case 0x37:
                case 0x3F:
                    t.Type = DecimalN;
                    t.MaxLength = r.ReadByte();
                    t.Precision = r.ReadByte();
                    t.Scale = r.ReadByte();
                    break;
                case DateN:
                    break;
                case TimeN:
                case DateTime2N:
                case DateTimeOffsetN:
                    t.Scale = r.ReadByte();
                    break;
                case BigVarChar:
                case BigChar:
                case NVarChar:
                case NChar:
                    t.MaxLength = r.ReadUInt16();
                    t.Collation = r.ReadBytes(5);
                    break;
                case BigVarBinary:
                case BigBinary:
                    t.MaxLength = r.ReadUInt16();
                    break;
                case Text:
                case NText:
                    t.MaxLength = r.ReadInt32();
                    t.Collation = r.ReadBytes(5);
                    break;
                case Image:
                    t.MaxLength = r.ReadInt32();
                    break;
                default:
                    // Types such as xml, sql_variant, user-defined and table-valued types end
                    // here, though SQL Server accepts them.
                    throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2") + " is not supported by the stand-in");
            }
            return t;
        }

        private bool Fixed;

        public object ReadValue(BinaryReader r)
        {
            int len;
            switch (Type)
            {
                case IntN:
                    len = Fixed ? MaxLength : r.ReadByte();
                    switch (len)
                    {
                        case 0: return DBNull.Value;
                        case 1: return r.ReadByte();
                        case 2: return r.ReadInt16();
                        case 4: return r.ReadInt32();
                        default: return r.ReadInt64();
                    }
                case BitN:
                    len = Fixed ? 1 : r.ReadByte();
                    return len == 0 ? DBNull.Value : (object)(r.ReadByte() != 0);
                case FltN:
                    len = Fixed ? MaxLength : r.ReadByte();
                    if (len == 0)
                    {
                        return DBNull.Value;
                    }
                    return len == 4 ? (object)r.ReadSingle() : r.ReadDouble();
                case MoneyN:
                    len = Fixed ? MaxLength : r.ReadByte();
                    if (len == 0)
                    {
                        return DBNull.Value;
                    }
                    if (len == 4)
                    {
                        return r.ReadInt32() / 10000m;
                    }
                    long hi = r.ReadInt32();
                    long lo = r.ReadUInt32();
                    return ((hi << 32) | lo) / 10000m;
                case DateTimeN:
                    len = Fixed ? MaxLength : r.ReadByte();
                    if (len == 0)
                    {
                        return DBNull.Value;
                    }
                    if (len == 4)
                    {
                        int sdays = r.ReadUInt16();
                        int minutes = r.ReadUInt16();
                        return BaseDate.AddDays(sdays).AddMinutes(minutes);
                    }
                    int days = r.ReadInt32();
                    uint ticks = r.ReadUInt32();
                    return BaseDate.AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
                case DecimalN:
                    len = r.ReadByte();
                    if (len == 0)
                    {
                        return DBNull.Value;
                    }
                    bool positive = r.ReadByte() == 1;
                    byte[] mag = r.ReadBytes(len - 1);
                    var big = new BigInteger(mag, true, false);
                    // The cast to decimal throws once the magnitude passes the .NET decimal range
                    // of about 28 digits, so values within the 38 digits SQL Server allows can
                    // still fail here.
                    decimal value = (decimal)big;
                    for (int i = 0; i < Scale; i++)
                    {
                        value /= 10m;
                    }
                    return positive ? value : -value;
                case Guid:
                    len = r.ReadByte();
                    return len == 0 ? DBNull.Value : (object)new System.Guid(r.ReadBytes(16)).ToString();
                case DateN:
                    len = r.ReadByte();
                    return len == 0 ? DBNull.Value : (object)DateTime.MinValue.AddDays(ReadUInt24(r));
                case TimeN:
                    len = r.ReadByte();
                    return len == 0 ? DBNull.Value : (object)new TimeSpan(ReadTime(r, len));
                case DateTime2N:
                    len = r.ReadByte();
                    if (len == 0)
                    {
                        return DBNull.Value;
                    }
                    long t2 = ReadTime(r, len - 3);
                    return DateTime.MinValue.AddDays(ReadUInt24(r)).AddTicks(t2);
                case DateTimeOffsetN:
                    len = r.ReadByte();
                    if (len == 0)
                    {
                        return DBNull.Value;
                    }
                    long t3 = ReadTime(r, len - 5);
                    DateTime utc = DateTime.MinValue.AddDays(ReadUInt24(r)).AddTicks(t3);
                    short offset = r.ReadInt16();
                    // The result is a plain DateTime at the local time of the offset, with the
                    // offset itself dropped, while SQL Server keeps datetimeoffset values together
                    // with their offset.
                    return utc.AddMinutes(offset);
                case BigVarChar:
                case BigChar:
                case NVarChar:
                case NChar:
                case BigVarBinary:
                case BigBinary:
                    byte[] data = IsPlp ? ReadPlp(r) : ReadShortLen(r);
                    return data == null ? DBNull.Value : Decode(data);
                case Text:
                case NText:
                case Image:
                    int textLen = r.ReadInt32();
                    if (textLen == -1)
                    {
                        return DBNull.Value;
                    }
                    return Decode(r.ReadBytes(textLen));
            }
            throw new NotSupportedException("TDS type 0x" + Type.ToString("X2"));
        }

        private object Decode(byte[] data)
        {
            switch (Type)
            {
                case NVarChar:
                case NChar:
                case NText:
                    return Encoding.Unicode.GetString(data);
                case BigVarChar:
                case BigChar:
                case Text:
                    return CollationEncoding(Collation).GetString(data);
                default:
                    return data;
            }
        }

        private static int ReadUInt24(BinaryReader r)
        {
            return r.ReadByte() | (r.ReadByte() << 8) | (r.ReadByte() << 16);
        }

        private long ReadTime(BinaryReader r, int len)
        {
            long v = 0;
            for (int i = 0; i < len; i++)
            {
                v |= (long)r.ReadByte() << (8 * i);
            }
            for (int i = Scale; i < 7; i++)
            {
                v *= 10;
            }
            return v;
        }

        private static byte[] ReadShortLen(BinaryReader r)
        {
            int len = r.ReadUInt16();
            return len == 0xFFFF ? null : r.ReadBytes(len);
        }

        private static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue)
            {
                return null;
            }
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = r.ReadInt32();
                if (chunk == 0)
                {
                    break;
                }
                ms.Write(r.ReadBytes(chunk));
            }
            return ms.ToArray();
        }

        public void WriteTypeInfo(TdsBuilder w)
        {
            w.Byte(Type);
            switch (Type)
            {
                case IntN:
                case BitN:
                case FltN:
                case MoneyN:
                case DateTimeN:
                case Guid:
                    w.Byte((byte)MaxLength);
                    break;
                case DecimalN:
                case NumericN:
                    w.Byte((byte)MaxLength);
                    w.Byte(Precision);
                    w.Byte(Scale);
                    break;
                case TimeN:
                case DateTime2N:
                case DateTimeOffsetN:
                    w.Byte(Scale);
                    break;
                case BigVarChar:
                case BigChar:
                case NVarChar:
                case NChar:
                    w.UInt16((ushort)MaxLength);
                    w.Bytes(Collation);
                    break;
                case BigVarBinary:
                case BigBinary:
                    w.UInt16((ushort)MaxLength);
                    break;
                case Text:
                case NText:
                    w.Int32(MaxLength);
                    w.Bytes(Collation);
                    break;
                case Image:
                    w.Int32(MaxLength);
                    break;
            }
        }

        // Writes a value in this type. Values arrive as .NET objects from MySqlConnector or from parameters.
        public void WriteValue(TdsBuilder w, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (Type)
            {
                case IntN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    long n = ToInt64(value);
                    w.Byte((byte)MaxLength);
                    switch (MaxLength)
                    {
                        case 1:
                            // A value outside 0 to 255 is cut to its low byte here, while SQL
                            // Server raises an arithmetic overflow for tinyint.
                            w.Byte((byte)n);
                            break;
                        case 2:
                            CheckRange(n, short.MinValue, short.MaxValue);
                            w.UInt16((ushort)(short)n);
                            break;
                        case 4:
                            CheckRange(n, int.MinValue, int.MaxValue);
                            w.Int32((int)n);
                            break;
                        default:
                            w.Int64(n);
                            break;
                    }
                    return;
                case BitN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    w.Byte(1);
                    w.Byte((byte)(ToInt64(value) != 0 ? 1 : 0));
                    return;
                case FltN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    w.Byte((byte)MaxLength);
                    if (MaxLength == 4)
                    {
                        w.Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                    }
                    else
                    {
                        w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    }
                    return;
                case MoneyN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    long money = (long)decimal.Round(Convert.ToDecimal(value) * 10000m);
                    w.Byte((byte)MaxLength);
                    if (MaxLength == 4)
                    {
                        w.Int32((int)money);
                    }
                    else
                    {
                        w.Int32((int)(money >> 32));
                        w.Int32((int)money);
                    }
                    return;
                case DateTimeN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    DateTime dt = ToDateTime(value);
                    if (MaxLength == 4)
                    {
                        w.Byte(4);
                        w.UInt16((ushort)(dt.Date - BaseDate).Days);
                        w.UInt16((ushort)dt.TimeOfDay.TotalMinutes);
                        return;
                    }
                    long ticks300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    int days = (dt.Date - BaseDate).Days;
                    if (ticks300 >= 300L * 86400)
                    {
                        ticks300 -= 300L * 86400;
                        days++;
                    }
                    w.Byte(8);
                    w.Int32(days);
                    w.Int32((int)ticks300);
                    return;
                case DateN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    w.Byte(3);
                    WriteUInt24(w, (ToDateTime(value).Date - DateTime.MinValue).Days);
                    return;
                case TimeN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    TimeSpan ts = value is TimeSpan span ? span : ToDateTime(value).TimeOfDay;
                    // Whatever Scale the type info carries, the value always goes out as five
                    // bytes counting 100-nanosecond ticks. SQL Server sizes time values by scale
                    // (three bytes up to scale 2, four up to 4, five above) and counts them in
                    // units of that scale.
                    w.Byte(5);
                    long t = ts.Ticks;
                    for (int i = 0; i < 5; i++)
                    {
                        w.Byte((byte)(t >> (8 * i)));
                    }
                    return;
                case DecimalN:
                case NumericN:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    // Convert.ToDecimal limits values to the .NET decimal range, which is narrower
                    // than the 38 digits of SQL Server's decimal.
                    decimal d = Convert.ToDecimal(value);
                    d = decimal.Round(d, Scale, MidpointRounding.AwayFromZero);
                    decimal frac = Math.Abs(d) - decimal.Truncate(Math.Abs(d));
                    BigInteger scaled = new BigInteger(decimal.Truncate(Math.Abs(d))) * BigInteger.Pow(10, Scale)
                        + new BigInteger(decimal.Round(frac * Pow10(Scale)));
                    byte[] mag = scaled.ToByteArray(true, false);
                    int size = MaxLength - 1;
                    w.Byte((byte)MaxLength);
                    w.Byte((byte)(d < 0 ? 0 : 1));
                    for (int i = 0; i < size; i++)
                    {
                        w.Byte(i < mag.Length ? mag[i] : (byte)0);
                    }
                    return;
                case Guid:
                    if (isNull)
                    {
                        w.Byte(0);
                        return;
                    }
                    w.Byte(16);
                    w.Bytes((value is System.Guid g ? g : new System.Guid(value.ToString())).ToByteArray());
                    return;
                case BigVarChar:
                case BigChar:
                case NVarChar:
                case NChar:
                case BigVarBinary:
                case BigBinary:
                    byte[] bytes = isNull ? null : Encode(value);
                    if (IsPlp)
                    {
                        WritePlp(w, bytes);
                        return;
                    }
                    if (bytes == null)
                    {
                        w.UInt16(0xFFFF);
                        return;
                    }
                    int max = MaxLength;
                    int count = Math.Min(bytes.Length, max);
                    w.UInt16((ushort)count);
                    w.Bytes(bytes, 0, count);
                    return;
            }
            // datetime2, datetimeoffset, text, ntext and image values reach this throw when
            // written, though ReadValue accepts them and SQL Server sends them.
            throw new NotSupportedException("TDS type 0x" + Type.ToString("X2"));
        }

        private static decimal Pow10(int n)
        {
            decimal v = 1m;
            for (int i = 0; i < n; i++)
            {
                v *= 10m;
            }
            return v;
        }

        private byte[] Encode(object value)
        {
            if (Type == BigVarBinary || Type == BigBinary)
            {
                if (value is byte[] b)
                {
                    return b;
                }
                return Encoding.UTF8.GetBytes(ToText(value));
            }
            string s = ToText(value);
            if (Type == BigVarChar || Type == BigChar)
            {
                return CollationEncoding(Collation).GetBytes(s);
            }
            return Encoding.Unicode.GetBytes(s);
        }

        public static string ToText(object value)
        {
            switch (value)
            {
                case string s:
                    return s;
                case DateTime dt:
                    return dt.ToString(dt.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff");
                case byte[] b:
                    return Encoding.UTF8.GetString(b);
                case bool bo:
                    return bo ? "1" : "0";
                case IFormattable f:
                    return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private static void WritePlp(TdsBuilder w, byte[] bytes)
        {
            if (bytes == null)
            {
                w.Int64(-1);
                return;
            }
            w.Int64(bytes.Length);
            int pos = 0;
            while (pos < bytes.Length)
            {
                int chunk = Math.Min(4096, bytes.Length - pos);
                w.Int32(chunk);
                w.Bytes(bytes, pos, chunk);
                pos += chunk;
            }
            w.Int32(0);
        }

        private static void WriteUInt24(TdsBuilder w, int v)
        {
            w.Byte((byte)v);
            w.Byte((byte)(v >> 8));
            w.Byte((byte)(v >> 16));
        }

        private static void CheckRange(long n, long min, long max)
        {
            if (n < min || n > max)
            {
                // The message names int even for a two-byte smallint, where SQL Server names
                // smallint.
                throw new SqlServerException(8115, "Arithmetic overflow error converting expression to data type int.");
            }
        }

        private static long ToInt64(object value)
        {
            switch (value)
            {
                case bool b:
                    return b ? 1 : 0;
                case ulong u:
                    return (long)u;
                case byte[] bytes:
                    long v = 0;
                    foreach (byte x in bytes)
                    {
                        v = (v << 8) | x;
                    }
                    return v;
                case string s:
                    return long.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private static DateTime ToDateTime(object value)
        {
            switch (value)
            {
                case DateTime dt:
                    return dt;
                case DateTimeOffset dto:
                    return dto.DateTime;
                case DateOnly d:
                    return d.ToDateTime(TimeOnly.MinValue);
                case string s:
                    return DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    // An error to report to the client as a SQL Server ERROR token.
    public sealed class SqlServerException : Exception
    {
        public SqlServerException(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }
}
