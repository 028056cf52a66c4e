// Part of the SQL Server stand-in (see SqlServerStandIn.cs): result sets and value conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>One materialized result set: names, SQLite declared types, raw SQLite values.</summary>
    internal sealed class ResultSet
    {
        public string[] Names;
        public string[] Decl;
        public readonly List<object[]> Rows = new List<object[]>();
    }

    public sealed class SqlServerStandInDataReader : DbDataReader
    {
        readonly List<ResultSet> sets;
        readonly int affected;
        readonly SqlServerStandInConnection closeOnClose;
        int set;
        int row = -1;
        bool closed;

        internal SqlServerStandInDataReader(List<ResultSet> sets, int affected, SqlServerStandInConnection closeOnClose)
        {
            this.sets = sets;
            this.affected = affected;
            this.closeOnClose = closeOnClose;
        }

        ResultSet Current { get { return set < sets.Count ? sets[set] : null; } }

        object Raw(int i)
        {
            var s = Current;
            if (s == null || row < 0 || row >= s.Rows.Count) throw new InvalidOperationException("Invalid attempt to read when no data is present.");
            return s.Rows[row][i];
        }

        /// <summary>
        /// Converts between types through Values.To, so GetInt32 on a bigint or text column
        /// succeeds when the value converts, whereas SqlDataReader's typed getters throw
        /// InvalidCastException unless the column already has that type.
        /// </summary>
        T Get<T>(int i)
        {
            object v = Raw(i);
            if (v is DBNull) throw new InvalidCastException("Data is Null. This method or property cannot be called on Null values.");
            return (T)Values.To(typeof(T), v);
        }

        public override bool Read()
        {
            var s = Current;
            // After Close this returns false, whereas SqlDataReader throws
            // InvalidOperationException when Read or NextResult is called on a closed reader.
            if (closed || s == null) return false;
            if (row < s.Rows.Count) row++;
            return row < s.Rows.Count;
        }

        public override bool NextResult()
        {
            if (closed || set >= sets.Count) return false;
            set++;
            row = -1;
            return set < sets.Count;
        }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            closeOnClose?.Close();
        }

        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return Current?.Names.Length ?? 0; } }
        public override bool HasRows { get { return Current != null && Current.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return affected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override string GetName(int ordinal) { return Current.Names[ordinal]; }
        public override int GetOrdinal(string name)
        {
            var s = Current;
            for (int i = 0; i < s.Names.Length; i++) if (s.Names[i] == name) return i;
            for (int i = 0; i < s.Names.Length; i++) if (string.Equals(s.Names[i], name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException(name);
        }

        public override string GetDataTypeName(int ordinal)
        {
            string d = Current.Decl[ordinal] ?? "";
            if (d == "INTEGER") return "int";
            int u = d.IndexOf('_');
            if (u > 0 && u < d.Length - 1)
            {
                string t = d.Substring(u + 1);
                int v = t.IndexOf('_');
                return v > 0 ? t.Substring(0, v) : t;
            }
            // When the declared type carries no SQL Server name, the name is guessed from the
            // first non-null value in the set, so it can vary with the data, unlike SqlDataReader,
            // which reports the column's server type.
            var ft = Values.TypeOfRaw(FirstValue(ordinal));
            return ft == typeof(int) ? "int" : ft == typeof(long) ? "bigint" : ft == typeof(double) ? "float" : ft == typeof(string) ? "nvarchar" : "sql_variant";
        }

        object FirstValue(int ordinal)
        {
            foreach (var r in Current.Rows) if (!(r[ordinal] is DBNull)) return r[ordinal];
            return DBNull.Value;
        }

        public override Type GetFieldType(int ordinal)
        {
            return Values.DeclType(Current.Decl[ordinal]) ?? Values.TypeOfRaw(FirstValue(ordinal));
        }

        public override object GetValue(int ordinal) { return Values.Typed(Raw(ordinal), Current.Decl[ordinal]); }
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
        public override bool IsDBNull(int ordinal) { return Raw(ordinal) is DBNull; }

        public override bool GetBoolean(int ordinal) { return Get<bool>(ordinal); }
        public override byte GetByte(int ordinal) { return Get<byte>(ordinal); }
        public override char GetChar(int ordinal) { return Get<char>(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return Get<DateTime>(ordinal); }
        public override decimal GetDecimal(int ordinal)
        {
            return Values.Scaled(Get<decimal>(ordinal), Values.DecimalScale(Current.Decl[ordinal]));
        }
        public override double GetDouble(int ordinal) { return Get<double>(ordinal); }
        public override float GetFloat(int ordinal) { return Get<float>(ordinal); }
        public override Guid GetGuid(int ordinal) { return Get<Guid>(ordinal); }
        public override short GetInt16(int ordinal) { return Get<short>(ordinal); }
        public override int GetInt32(int ordinal) { return Get<int>(ordinal); }
        public override long GetInt64(int ordinal) { return Get<long>(ordinal); }
        public override string GetString(int ordinal) { return Get<string>(ordinal); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] b = Get<byte[]>(ordinal);
            if (buffer == null) return b.Length;
            int n = (int)Math.Max(0, Math.Min(length, b.Length - dataOffset));
            Array.Copy(b, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string s = Get<string>(ordinal);
            if (buffer == null) return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataOffset));
            s.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override DataTable GetSchemaTable()
        {
            var s = Current;
            if (s == null) return null;
            var t = new DataTable("SchemaTable");
            t.Columns.Add("ColumnName", typeof(string));
            t.Columns.Add("ColumnOrdinal", typeof(int));
            t.Columns.Add("ColumnSize", typeof(int));
            t.Columns.Add("DataType", typeof(Type));
            t.Columns.Add("DataTypeName", typeof(string));
            t.Columns.Add("AllowDBNull", typeof(bool));
            t.Columns.Add("IsKey", typeof(bool));
            // Only seven schema columns are filled, with ColumnSize always -1, AllowDBNull always
            // true and IsKey always false, whereas SqlDataReader's schema table has many more
            // columns and reports the real size, nullability and key flags.
            for (int i = 0; i < s.Names.Length; i++)
                t.Rows.Add(s.Names[i], i, -1, GetFieldType(i), GetDataTypeName(i), true, false);
            return t;
        }
    }

    /// <summary>
    /// How values are stored: integers and bits as INTEGER, decimal/money/float as REAL, text as
    /// TEXT, DateTime as TEXT "yyyy-MM-dd HH:mm:ss.fffffff" (sorts and compares as dates),
    /// uniqueidentifier as upper-case TEXT, binary and rowversion as BLOB. Table columns are
    /// declared with names such as INT_bit or REAL_decimal_2 that keep the SQL Server type,
    /// so the reader gives back the CLR type the query expects.
    /// </summary>
    internal static class Values
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] DateFormats =
        {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm", "yyyyMMdd", "yyyyMMdd HH:mm", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.FFFFFFF"
        };

        /// <summary>The value bound to SQLite for a parameter value.</summary>
        public static object ToSqlite(object v)
        {
            switch (v)
            {
                case null: case DBNull _: return DBNull.Value;
                case string s: return s;
                case bool b: return b ? 1L : 0L;
                case DateTime d: return d.ToString(DateFormat, Inv);
                // Only the date and time are kept and the offset is dropped; reading back through
                // To builds a DateTimeOffset with the local offset, whereas SQL Server's
                // datetimeoffset stores the offset.
                case DateTimeOffset o: return o.DateTime.ToString(DateFormat, Inv);
                case TimeSpan t: return t.ToString("c", Inv);
                case Guid g: return g.ToString("D").ToUpperInvariant();
                case byte[] b: return b;
                case System.Data.Linq.Binary bin: return bin.ToArray();
                case char c: return c.ToString();
                // Decimals are stored as double, so values needing more than about 15 to 17
                // significant digits are not kept exactly, unlike SQL Server's decimal, which
                // holds up to 38 digits.
                case decimal m: return (double)m;
                case double d: return d;
                case float f: return (double)f;
                case Enum e: return Convert.ToInt64(e, Inv);
                case long _: case int _: case short _: case byte _: case sbyte _: case ushort _: case uint _:
                    return Convert.ToInt64(v, Inv);
                case ulong u: return u <= long.MaxValue ? (object)(long)u : (double)u;
                default: return v.ToString();
            }
        }

        public static string Date(DateTime d) { return d.ToString(DateFormat, Inv); }

        public static DateTime ParseDate(object raw)
        {
            if (raw is DateTime dt) return dt;
            string s = Convert.ToString(raw, Inv).Trim();
            if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out DateTime d)) return d;
            if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
            throw new FormatException("Conversion failed when converting date and/or time from character string '" + s + "'.");
        }

        public static Type DeclType(string decl)
        {
            switch (decl)
            {
                case "INT_bit": return typeof(bool);
                case "INT_tinyint": return typeof(byte);
                case "INT_smallint": return typeof(short);
                case "INT_int": case "INTEGER": return typeof(int);
                case "INT_bigint": return typeof(long);
                case "REAL_float": return typeof(double);
                case "REAL_real": return typeof(float);
                case "TEXT_string": return typeof(string);
                case "TEXT_date": case "TEXT_datetime": return typeof(DateTime);
                case "TEXT_datetimeoffset": return typeof(DateTimeOffset);
                case "TEXT_time": return typeof(TimeSpan);
                case "TEXT_guid": return typeof(Guid);
                case "BLOB_binary": case "BLOB_rowversion": return typeof(byte[]);
            }
            return decl != null && decl.StartsWith("REAL_decimal_", StringComparison.Ordinal) ? typeof(decimal) : null;
        }

        public static int DecimalScale(string decl)
        {
            return decl != null && decl.StartsWith("REAL_decimal_", StringComparison.Ordinal)
                ? int.Parse(decl.Substring(13), Inv) : -1;
        }

        /// <summary>The type of an expression column: integers that fit are int, as COUNT(*) is in SQL Server.</summary>
        public static Type TypeOfRaw(object raw)
        {
            if (raw is DBNull || raw == null) return typeof(object);
            return raw is long n && n >= int.MinValue && n <= int.MaxValue ? typeof(int) : raw.GetType();
        }

        /// <summary>GetValue: the raw SQLite value as the CLR type of the declared column type.</summary>
        public static object Typed(object raw, string decl)
        {
            if (raw is DBNull || raw == null) return DBNull.Value;
            if (decl == "INTEGER") return raw is long l && l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : raw;
            Type t = DeclType(decl);
            if (t == null) return raw is long n && n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : raw;
            object v = To(t, raw);
            int scale = DecimalScale(decl);
            return scale >= 0 ? Scaled((decimal)v, scale) : v;
        }

        /// <summary>A decimal column's value rounded to, and carrying, the column's scale (1.5 in decimal(18,2) is 1.50).</summary>
        public static decimal Scaled(decimal m, int scale)
        {
            if (scale < 0) return m;
            return Math.Round(m, scale, MidpointRounding.AwayFromZero) + new decimal(0, 0, 0, false, (byte)Math.Min(scale, 28));
        }

        /// <summary>Converts a raw SQLite value (long, double, string, byte[]) to the type asked for.</summary>
        public static object To(Type t, object raw)
        {
            if (raw is DBNull || raw == null) return DBNull.Value;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(object) || t.IsInstanceOfType(raw)) return raw;
            if (t == typeof(string))
            {
                if (raw is double d) return d.ToString("R", Inv);
                if (raw is byte[] bytes) return Encoding.UTF8.GetString(bytes);
                return Convert.ToString(raw, Inv);
            }
            if (t == typeof(bool))
            {
                if (raw is string s) return s.Trim() == "1" || (s.Trim() != "0" && bool.Parse(s));
                return Convert.ToDouble(raw, Inv) != 0;
            }
            if (t == typeof(DateTime)) return ParseDate(raw);
            if (t == typeof(Guid)) return raw is byte[] g ? new Guid(g) : new Guid(raw.ToString());
            if (t == typeof(byte[])) return raw is string s ? Encoding.UTF8.GetBytes(s) : throw new InvalidCastException("Unable to cast " + raw.GetType().Name + " to byte[].");
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(raw.ToString(), Inv);
            if (t == typeof(DateTimeOffset)) return new DateTimeOffset(ParseDate(raw));
            if (t == typeof(char)) return raw.ToString()[0];
            if (t == typeof(System.Data.Linq.Binary)) return new System.Data.Linq.Binary((byte[])To(typeof(byte[]), raw));
            if (t == typeof(decimal))
            {
                if (raw is double d) return (decimal)d;
                if (raw is string s) return decimal.Parse(s, NumberStyles.Float, Inv);
                return Convert.ToDecimal(raw, Inv);
            }
            if (t.IsEnum) return Enum.ToObject(t, To(typeof(long), raw));
            if (raw is string str)
            {
                if (t == typeof(double) || t == typeof(float)) return Convert.ChangeType(double.Parse(str, NumberStyles.Float, Inv), t, Inv);
                return Convert.ChangeType(decimal.Parse(str, NumberStyles.Float, Inv), t, Inv);
            }
            if (raw is double dbl && t != typeof(double) && t != typeof(float)) raw = Math.Truncate(dbl);
            return Convert.ChangeType(raw, t, Inv);
        }
    }
}
