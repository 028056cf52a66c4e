// Part of the SQL Server stand-in (see SqlServerStandIn.cs): the T-SQL built-ins that SQLite
// lacks or does differently, as SQLite functions. The translator renames calls to these.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class StandInFunctions
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Register()
        {
            foreach (var t in typeof(StandInFunctions).GetNestedTypes(System.Reflection.BindingFlags.NonPublic))
                if (typeof(SqliteFunction).IsAssignableFrom(t)) SqliteFunction.RegisterFunction(t);
        }

        static bool Null(object v) { return v == null || v is DBNull; }
        static string Str(object v) { return v is double d ? d.ToString("R", Inv) : Convert.ToString(v, Inv); }
        static DateTime Dt(object v) { return Values.ParseDate(v); }
        static long Long(object v) { return v is string s ? (long)decimal.Parse(s, NumberStyles.Float, Inv) : Convert.ToInt64(v is double d ? Math.Truncate(d) : v, Inv); }
        static decimal Dec(object v) { return v is double d ? (decimal)d : v is string s ? decimal.Parse(s, NumberStyles.Float, Inv) : Convert.ToDecimal(v, Inv); }
        static object Num(object v)
        {
            if (v is string s)
            {
                s = s.Trim();
                if (long.TryParse(s, NumberStyles.Integer, Inv, out long l)) return l;
                return double.Parse(s, NumberStyles.Float, Inv);
            }
            return v;
        }

        static string Part(object p)
        {
            switch (Str(p).ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "day": case "dd": case "d": return "day";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": case "w": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                case "millisecond": case "ms": return "millisecond";
                case "microsecond": case "mcs": return "microsecond";
                case "nanosecond": case "ns": return "nanosecond";
            }
            throw new FormatException("'" + Str(p) + "' is not a recognized datepart option.");
        }

        /// <summary>DATEPART with SET DATEFIRST 7 (Sunday = 1), as SQL Server's default us_english.</summary>
        static long DatePart(string part, DateTime d)
        {
            switch (part)
            {
                case "year": return d.Year;
                case "quarter": return (d.Month + 2) / 3;
                case "month": return d.Month;
                case "dayofyear": return d.DayOfYear;
                case "day": return d.Day;
                case "week": return (d.DayOfYear - 1 + (int)new DateTime(d.Year, 1, 1).DayOfWeek) / 7 + 1;
                case "weekday": return (int)d.DayOfWeek + 1;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                case "second": return d.Second;
                case "millisecond": return d.Millisecond;
                case "microsecond": return d.Ticks % TimeSpan.TicksPerSecond / 10;
                default: return d.Ticks % TimeSpan.TicksPerSecond * 100;
            }
        }

        static long Ticks(string part)
        {
            switch (part)
            {
                case "day": case "dayofyear": case "weekday": return TimeSpan.TicksPerDay;
                case "week": return TimeSpan.TicksPerDay * 7;
                case "hour": return TimeSpan.TicksPerHour;
                case "minute": return TimeSpan.TicksPerMinute;
                case "second": return TimeSpan.TicksPerSecond;
                case "millisecond": return TimeSpan.TicksPerMillisecond;
                case "microsecond": return 10;
                default: return 1;
            }
        }

        static long FloorDiv(long a, long b) { return a / b - ((a % b != 0 && (a < 0) != (b < 0)) ? 1 : 0); }

        [SqliteFunction(Name = "ss_int", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FInt : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                object v = a[0];
                if (Null(v)) return DBNull.Value;
                if (v is string s)
                {
                    if (long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, Inv, out long l)) return l;
                    throw new FormatException("Conversion failed when converting the nvarchar value '" + s + "' to data type int.");
                }
                return Long(v);
            }
        }

        [SqliteFunction(Name = "ss_bit", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FBit : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0])) return DBNull.Value;
                if (a[0] is string s && bool.TryParse(s.Trim(), out bool b)) return b ? 1L : 0L;
                return Convert.ToDouble(Num(a[0]), Inv) != 0 ? 1L : 0L;
            }
        }

        [SqliteFunction(Name = "ss_real", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FReal : SqliteFunction
        {
            public override object Invoke(object[] a) { return Null(a[0]) ? DBNull.Value : (object)Convert.ToDouble(Num(a[0]), Inv); }
        }

        [SqliteFunction(Name = "ss_decimal", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class FDecimal : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0])) return DBNull.Value;
                // Gives a double, so the result carries neither exact decimal digits nor the
                // scale, whereas SQL Server's CAST to decimal gives a decimal value of that scale.
                return (double)Math.Round(Dec(Num(a[0])), (int)Long(a[1]), MidpointRounding.AwayFromZero);
            }
        }

        [SqliteFunction(Name = "ss_str", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FStr : SqliteFunction
        {
            public override object Invoke(object[] a) { return Null(a[0]) ? DBNull.Value : (object)(a[0] is double d ? ((decimal)d).ToString(Inv) : Str(a[0])); }
        }

        [SqliteFunction(Name = "ss_date", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FDate : SqliteFunction
        {
            public override object Invoke(object[] a) { return Null(a[0]) ? DBNull.Value : (object)Values.Date(Dt(a[0]).Date); }
        }

        [SqliteFunction(Name = "ss_datetime", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FDateTime : SqliteFunction
        {
            public override object Invoke(object[] a) { return Null(a[0]) ? DBNull.Value : (object)Values.Date(Dt(a[0])); }
        }

        [SqliteFunction(Name = "ss_guid", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FGuid : SqliteFunction
        {
            public override object Invoke(object[] a) { return Null(a[0]) ? DBNull.Value : Values.ToSqlite((Guid)Values.To(typeof(Guid), a[0])); }
        }

        [SqliteFunction(Name = "ss_datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class FDatePart : SqliteFunction
        {
            public override object Invoke(object[] a) { return Null(a[1]) ? DBNull.Value : (object)DatePart(Part(a[0]), Dt(a[1])); }
        }

        [SqliteFunction(Name = "ss_dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class FDateAdd : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[1]) || Null(a[2])) return DBNull.Value;
                string p = Part(a[0]);
                long n = Long(a[1]);
                DateTime d = Dt(a[2]);
                switch (p)
                {
                    case "year": d = d.AddYears((int)n); break;
                    case "quarter": d = d.AddMonths((int)n * 3); break;
                    case "month": d = d.AddMonths((int)n); break;
                    case "nanosecond": d = d.AddTicks(n / 100); break;
                    default: d = d.AddTicks(checked(n * Ticks(p))); break;
                }
                return Values.Date(d);
            }
        }

        /// <summary>DATEDIFF counts the boundaries of the part crossed between the two dates.</summary>
        [SqliteFunction(Name = "ss_datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class FDateDiff : SqliteFunction
        {
            /// <summary>
            /// Returns a long with no range check, whereas SQL Server's DATEDIFF returns int and
            /// raises an overflow error when the count does not fit, as it easily does for
            /// nanosecond or millisecond over long spans.
            /// </summary>
            public override object Invoke(object[] a)
            {
                if (Null(a[1]) || Null(a[2])) return DBNull.Value;
                string p = Part(a[0]);
                DateTime x = Dt(a[1]), y = Dt(a[2]);
                switch (p)
                {
                    case "year": return (long)(y.Year - x.Year);
                    case "quarter": return (long)(y.Year * 4 + (y.Month - 1) / 3 - x.Year * 4 - (x.Month - 1) / 3);
                    case "month": return (long)(y.Year * 12 + y.Month - x.Year * 12 - x.Month);
                    case "week":
                        // weeks start on Sunday
                        long wx = FloorDiv(x.Date.AddDays(-(int)x.DayOfWeek).Ticks, TimeSpan.TicksPerDay * 7);
                        long wy = FloorDiv(y.Date.AddDays(-(int)y.DayOfWeek).Ticks, TimeSpan.TicksPerDay * 7);
                        return wy - wx;
                    case "nanosecond": return (y.Ticks - x.Ticks) * 100;
                    default:
                        long t = Ticks(p);
                        return FloorDiv(y.Ticks, t) - FloorDiv(x.Ticks, t);
                }
            }
        }

        [SqliteFunction(Name = "ss_getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        sealed class FGetDate : SqliteFunction
        {
            /// <summary>
            /// Keeps all seven fractional digits of the clock, whereas GETDATE returns datetime,
            /// which is rounded to increments of .000, .003 or .007 seconds.
            /// </summary>
            public override object Invoke(object[] a) { return Values.Date(DateTime.Now); }
        }

        [SqliteFunction(Name = "ss_getutcdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        sealed class FGetUtcDate : SqliteFunction
        {
            public override object Invoke(object[] a) { return Values.Date(DateTime.UtcNow); }
        }

        [SqliteFunction(Name = "ss_newid", Arguments = 0, FuncType = FunctionType.Scalar)]
        sealed class FNewId : SqliteFunction
        {
            public override object Invoke(object[] a) { return Values.ToSqlite(Guid.NewGuid()); }
        }

        /// <summary>LEN: characters without trailing blanks.</summary>
        [SqliteFunction(Name = "ss_len", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FLen : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0])) return DBNull.Value;
                return a[0] is byte[] b ? b.Length : (long)Str(a[0]).TrimEnd(' ').Length;
            }
        }

        /// <summary>DATALENGTH: bytes; text is taken as nvarchar (two bytes a character).</summary>
        [SqliteFunction(Name = "ss_datalength", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class FDataLength : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0])) return DBNull.Value;
                if (a[0] is byte[] b) return (long)b.Length;
                if (a[0] is string s) return 2L * s.Length;
                // Any value that is neither text nor binary gives 8 here, whereas SQL Server gives
                // the storage size of the value's type, such as 4 for int or 1 for bit.
                return 8L;
            }
        }

        /// <summary>CHARINDEX(find, text[, start]): 1-based, 0 when absent, case-insensitive.</summary>
        [SqliteFunction(Name = "ss_charindex", Arguments = -1, FuncType = FunctionType.Scalar)]
        sealed class FCharIndex : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                string find = Str(a[0]), text = Str(a[1]);
                int start = a.Length > 2 && !Null(a[2]) ? Math.Max(1, (int)Long(a[2])) : 1;
                if (start > text.Length) return 0L;
                // Always compares ordinally and ignores case, whereas SQL Server follows the
                // collation; an empty find string yields 1 here, while SQL Server's CHARINDEX
                // returns 0 for it.
                return (long)(text.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
            }
        }

        [SqliteFunction(Name = "ss_left", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class FLeft : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                string s = Str(a[0]);
                // A negative length is clamped to 0 and gives an empty string, whereas SQL
                // Server's LEFT raises an invalid length error.
                return s.Substring(0, (int)Math.Min(s.Length, Math.Max(0, Long(a[1]))));
            }
        }

        [SqliteFunction(Name = "ss_right", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class FRight : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                string s = Str(a[0]);
                // A negative length is clamped to 0 and gives an empty string, whereas SQL
                // Server's RIGHT raises an invalid length error.
                int n = (int)Math.Min(s.Length, Math.Max(0, Long(a[1])));
                return s.Substring(s.Length - n);
            }
        }

        [SqliteFunction(Name = "ss_replicate", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class FReplicate : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                long n = Long(a[1]);
                if (n < 0) return DBNull.Value;
                return new System.Text.StringBuilder().Insert(0, Str(a[0]), (int)n).ToString();
            }
        }

        /// <summary>ROUND(x, n, f): f other than 0 truncates.</summary>
        [SqliteFunction(Name = "ss_round", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class FRound : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                object x = Num(a[0]);
                int n = (int)Long(a[1]);
                decimal m = Dec(x), f = (decimal)Math.Pow(10, Math.Abs(n));
                if (n < 0) f = 1 / f;
                decimal r = !Null(a[2]) && Long(a[2]) != 0 ? Math.Truncate(m * f) / f : Math.Round(m * f, MidpointRounding.AwayFromZero) / f;
                return x is long ? (object)(long)r : (double)r;
            }
        }

        /// <summary>
        /// T-SQL "+": concatenates when both sides are strings (or binary), adds numbers otherwise,
        /// and is NULL when either side is.
        /// </summary>
        [SqliteFunction(Name = "ss_add", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class FAdd : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                object x = a[0], y = a[1];
                if (Null(x) || Null(y)) return DBNull.Value;
                if (x is string sx && y is string sy) return sx + sy;
                if (x is byte[] bx && y is byte[] by)
                {
                    var r = new byte[bx.Length + by.Length];
                    bx.CopyTo(r, 0);
                    by.CopyTo(r, bx.Length);
                    return r;
                }
                x = Num(x);
                y = Num(y);
                if (x is long lx && y is long ly) return lx + ly;
                return Convert.ToDouble(x, Inv) + Convert.ToDouble(y, Inv);
            }
        }

        /// <summary>SUM in decimal arithmetic, so that sums of money come out exact.</summary>
        [SqliteFunction(Name = "ss_sum", Arguments = 1, FuncType = FunctionType.Aggregate)]
        sealed class FSum : SqliteFunction
        {
            public override void Step(object[] a, int stepNumber, ref object contextData)
            {
                if (Null(a[0])) return;
                object v = Num(a[0]);
                if (contextData == null) contextData = v is long ? v : (object)Dec(v);
                else if (contextData is long l && v is long lv) contextData = l + lv;
                else contextData = Dec(contextData) + Dec(v);
            }

            public override object Final(object contextData)
            {
                if (contextData == null) return DBNull.Value;
                // Integer sums stay long with no overflow check, and all other sums come back as
                // double, whereas SQL Server's SUM gives int over int, raising an error on
                // overflow, and decimal over decimal.
                return contextData is long ? contextData : (double)(decimal)contextData;
            }
        }
    }
}
