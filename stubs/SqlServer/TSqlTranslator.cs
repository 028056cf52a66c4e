// Part of the SQL Server stand-in (see SqlServerStandIn.cs): T-SQL → SQLite.
// A batch is tokenized (strings, [names], N'..', comments, GO lines), parentheses are grouped,
// the batch is split into statements (T-SQL needs no ';' between them), and each statement is
// rewritten token by token and run on SQLite; results are kept for the data reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal enum TK { Word, Ident, Str, Num, Param, Op, Group, Raw }

    internal sealed class Tok
    {
        public TK K;
        public string T;
        public bool Nl;
        public List<Tok> Kids;

        public Tok(TK k, string t, List<Tok> kids = null) { K = k; T = t; Kids = kids; }
        public string U { get { return T.ToUpperInvariant(); } }
        public bool Is(string word) { return K == TK.Word && string.Equals(T, word, StringComparison.OrdinalIgnoreCase); }
        public bool IsOp(string op) { return K == TK.Op && T == op; }
        public bool IsName { get { return K == TK.Ident || K == TK.Word; } }

        public static Tok W(string t) { return new Tok(TK.Word, t); }
        public static Tok Op(string t) { return new Tok(TK.Op, t); }
        public static Tok G(List<Tok> kids) { return new Tok(TK.Group, "(", kids); }
    }

    internal static class Lexer
    {
        public static List<Tok> Tokenize(string s)
        {
            var flat = new List<Tok>();
            bool nl = true;
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                char d = i + 1 < n ? s[i + 1] : '\0';
                if (c == '\n') { nl = true; i++; continue; }
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && d == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && d == '*')
                {
                    int depth = 0;
                    do
                    {
                        if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                        else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
                        else i++;
                    } while (depth > 0 && i < n);
                    continue;
                }
                Tok t;
                int st = i;
                if (c == '\'' || ((c == 'N' || c == 'n') && d == '\''))
                {
                    if (c != '\'') i++;
                    t = new Tok(TK.Str, Quoted(s, ref i, '\''));
                }
                else if (c == '[') t = new Tok(TK.Ident, Quoted(s, ref i, ']'));
                else if (c == '"') t = new Tok(TK.Ident, Quoted(s, ref i, '"'));
                else if (c == '@')
                {
                    i++;
                    if (i < n && s[i] == '@') i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++;
                    t = new Tok(TK.Param, s.Substring(st, i - st));
                }
                else if (c == '0' && (d == 'x' || d == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(s[i])) i++;
                    string hex = s.Substring(st + 2, i - st - 2);
                    t = new Tok(TK.Raw, "X'" + (hex.Length % 2 == 1 ? "0" : "") + hex + "'");
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E'))
                    {
                        i++;
                        if (i < n && (s[i] == '+' || s[i] == '-')) i++;
                        while (i < n && char.IsDigit(s[i])) i++;
                    }
                    t = new Tok(TK.Num, s.Substring(st, i - st));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++;
                    t = new Tok(TK.Word, s.Substring(st, i - st));
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>") { t = Tok.Op(two); i += 2; }
                    else { t = Tok.Op(c.ToString()); i++; }
                }
                t.Nl = nl;
                nl = false;
                flat.Add(t);
            }
            int p = 0;
            return Group(flat, ref p, false);
        }

        static string Quoted(string s, ref int i, char close)
        {
            var b = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= s.Length) throw new SqlServerStandInException("Unclosed quotation mark after the character string '" + b + "'.");
                if (s[i] == close)
                {
                    if (i + 1 < s.Length && s[i + 1] == close) { b.Append(close); i += 2; continue; }
                    i++;
                    return b.ToString();
                }
                b.Append(s[i++]);
            }
        }

        static List<Tok> Group(List<Tok> f, ref int p, bool inner)
        {
            var o = new List<Tok>();
            while (p < f.Count)
            {
                var t = f[p++];
                if (t.IsOp("(")) { var g = Tok.G(Group(f, ref p, true)); g.Nl = t.Nl; o.Add(g); }
                else if (t.IsOp(")"))
                {
                    if (inner) return o;
                    throw new SqlServerStandInException("Incorrect syntax near ')'.");
                }
                else o.Add(t);
            }
            if (inner) throw new SqlServerStandInException("Incorrect syntax: missing ')'.");
            return o;
        }

        public static string Emit(IEnumerable<Tok> ts)
        {
            var b = new StringBuilder();
            foreach (var t in ts)
            {
                if (b.Length > 0) b.Append(' ');
                switch (t.K)
                {
                    case TK.Ident: b.Append('"').Append(t.T.Replace("\"", "\"\"")).Append('"'); break;
                    case TK.Str: b.Append('\'').Append(t.T.Replace("'", "''")).Append('\''); break;
                    case TK.Group: b.Append('(').Append(Emit(t.Kids)).Append(')'); break;
                    default: b.Append(t.T); break;
                }
            }
            return b.ToString();
        }

        public static List<List<Tok>> SplitCommas(List<Tok> ts)
        {
            var r = new List<List<Tok>> { new List<Tok>() };
            foreach (var t in ts)
            {
                if (t.IsOp(",")) r.Add(new List<Tok>());
                else r[r.Count - 1].Add(t);
            }
            return r;
        }
    }

    internal abstract class Stmt { }
    internal sealed class SimpleStmt : Stmt { public List<Tok> Toks; }
    internal sealed class IfStmt : Stmt { public List<Tok> Cond; public List<Stmt> Then, Else; }

    /// <summary>Splits a batch into statements: IF/ELSE, BEGIN..END blocks, GO and ';' separators.</summary>
    internal sealed class Parser
    {
        readonly List<Tok> ts;
        int i;

        Parser(List<Tok> ts) { this.ts = ts; }

        public static List<Stmt> Parse(List<Tok> ts) { return new Parser(ts).List(false); }

        /// <summary>
        /// GO is honored only as the first token of a line and is skipped as a separator. SQL
        /// Server itself does not know GO, which its client tools strip, and would report a syntax
        /// error.
        /// </summary>
        static bool IsGo(Tok t) { return t.Nl && t.Is("GO"); }

        List<Stmt> List(bool block)
        {
            var r = new List<Stmt>();
            while (true)
            {
                while (i < ts.Count && (ts[i].IsOp(";") || IsGo(ts[i]))) i++;
                if (i >= ts.Count)
                {
                    if (block) throw new SqlServerStandInException("Incorrect syntax: BEGIN without END.");
                    return r;
                }
                if (block && ts[i].Is("END")) { i++; return r; }
                r.AddRange(One());
            }
        }

        List<Stmt> One()
        {
            var t = ts[i];
            if (t.Is("BEGIN") && !(i + 1 < ts.Count && (ts[i + 1].Is("TRAN") || ts[i + 1].Is("TRANSACTION"))))
            {
                i++;
                return List(true);
            }
            if (t.Is("IF"))
            {
                i++;
                var st = new IfStmt { Cond = Collect(true) };
                st.Then = One();
                while (i < ts.Count && ts[i].IsOp(";")) i++;
                if (i < ts.Count && ts[i].Is("ELSE")) { i++; st.Else = One(); }
                return new List<Stmt> { st };
            }
            return new List<Stmt> { new SimpleStmt { Toks = Collect(false) } };
        }

        List<Tok> Collect(bool cond)
        {
            var o = new List<Tok>();
            int cases = 0;
            while (i < ts.Count)
            {
                var t = ts[i];
                if (t.IsOp(";") || IsGo(t)) break;
                if (t.K == TK.Word)
                {
                    string u = t.U;
                    if (u == "CASE") cases++;
                    else if (u == "END") { if (cases == 0) break; cases--; }
                    else if (u == "ELSE" && cases == 0) break;
                    else if ((o.Count > 0 || cond) && cases == 0 && StartsStatement(o, u)) break;
                }
                o.Add(t);
                i++;
            }
            if (o.Count == 0) throw new SqlServerStandInException("Incorrect syntax near '" + (i < ts.Count ? ts[i].T : "end of batch") + "'.");
            return o;
        }

        static bool StartsStatement(List<Tok> o, string u)
        {
            string head = o.Count > 0 ? o[0].U : "";
            string prev = o.Count > 0 ? o[o.Count - 1].U : "";
            switch (u)
            {
                case "SELECT":
                    if (prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || prev == "AS") return false;
                    // INSERT ... SELECT and WITH ... SELECT: the first SELECT belongs to the statement
                    if ((head == "INSERT" || head == "WITH") && !o.Any(x => x.Is("VALUES") || x.Is("SELECT"))) return false;
                    return true;
                case "INSERT": case "UPDATE": case "DELETE":
                    return prev != "ON";
                case "SET":
                    return !(head == "UPDATE" && !o.Any(x => x.Is("SET"))) && prev != "DELETE" && prev != "UPDATE";
                case "DROP":
                    return head != "ALTER";
                case "IF":
                    return prev != "TABLE" && prev != "VIEW" && prev != "INDEX";
                case "DECLARE": case "CREATE": case "ALTER": case "EXEC": case "EXECUTE": case "PRINT": case "BEGIN":
                case "COMMIT": case "ROLLBACK": case "TRUNCATE": case "USE": case "RETURN":
                    return true;
            }
            return false;
        }
    }

    /// <summary>Rewrites T-SQL expressions and queries into SQLite.</summary>
    internal static class Xlate
    {
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "ON", "AS", "BY", "ORDER", "GROUP", "HAVING", "IS", "IN",
            "LIKE", "BETWEEN", "ESCAPE", "WHEN", "THEN", "ELSE", "END", "CASE", "SET", "VALUES", "INTO", "JOIN",
            "INNER", "LEFT", "RIGHT", "OUTER", "CROSS", "FULL", "UNION", "ALL", "EXCEPT", "INTERSECT", "DISTINCT",
            "TOP", "LIMIT", "ASC", "DESC", "EXISTS", "COLLATE", "OVER", "PARTITION", "INSERT", "UPDATE", "DELETE",
            "WITH", "DEFAULT", "OFFSET", "RETURN", "ANY", "SOME"
        };

        static readonly Dictionary<string, string> Renamed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ISNULL", "ifnull" }, { "LEN", "ss_len" }, { "DATALENGTH", "ss_datalength" }, { "CHARINDEX", "ss_charindex" },
            { "GETDATE", "ss_getdate" }, { "SYSDATETIME", "ss_getdate" }, { "GETUTCDATE", "ss_getutcdate" },
            { "SYSUTCDATETIME", "ss_getutcdate" }, { "NEWID", "ss_newid" }, { "SCOPE_IDENTITY", "last_insert_rowid" },
            { "SUBSTRING", "substr" }, { "SUM", "ss_sum" }, { "COUNT_BIG", "count" }, { "CEILING", "ceil" },
            { "LOG", "ln" }, { "LEFT", "ss_left" }, { "RIGHT", "ss_right" }, { "REPLICATE", "ss_replicate" },
            { "ASCII", "unicode" }, { "NCHAR", "char" }, { "POWER", "pow" }, { "ATN2", "atan2" }
        };

        static readonly HashSet<string> NumericFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ss_int", "ss_real", "ss_decimal", "ss_datepart", "ss_datediff", "ss_len", "ss_datalength", "ss_charindex",
            "count", "length", "abs", "round", "ceil", "floor", "ss_bit", "last_insert_rowid", "unicode", "sign"
        };

        /// <summary>
        /// Each catalog view is a small SQLite subquery over sqlite_master. TABLE_CATALOG is always
        /// 'main' and TABLE_SCHEMA always 'dbo', not the real database and schema names.
        /// sys.tables, sys.views and sys.objects expose only name, object_id and type, far fewer
        /// columns than SQL Server's.
        /// </summary>
        static readonly Dictionary<string, string> Catalog = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "INFORMATION_SCHEMA.TABLES", "(SELECT 'main' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite~_%' ESCAPE '~')" },
            { "INFORMATION_SCHEMA.VIEWS", "(SELECT 'main' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, sql AS VIEW_DEFINITION FROM sqlite_master WHERE type = 'view')" },
            { "INFORMATION_SCHEMA.COLUMNS", "(SELECT 'main' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, CASE WHEN p.type = 'INTEGER' THEN 'int' ELSE substr(p.type, instr(p.type, '_') + 1) END AS DATA_TYPE FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view'))" },
            { "SYS.TABLES", "(SELECT name COLLATE NOCASE AS name, rowid AS object_id, 'U' AS type FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite~_%' ESCAPE '~')" },
            { "SYS.VIEWS", "(SELECT name COLLATE NOCASE AS name, rowid AS object_id, 'V' AS type FROM sqlite_master WHERE type = 'view')" },
            { "SYS.OBJECTS", "(SELECT name COLLATE NOCASE AS name, rowid AS object_id, CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite~_%' ESCAPE '~')" }
        };

        static List<Tok> Call(string name, params List<Tok>[] args)
        {
            var kids = new List<Tok>();
            foreach (var a in args)
            {
                if (kids.Count > 0) kids.Add(Tok.Op(","));
                kids.AddRange(a);
            }
            return new List<Tok> { Tok.W(name), Tok.G(kids) };
        }

        static List<Tok> One(Tok t) { return new List<Tok> { t }; }

        /// <summary>Translates one token list (a statement or the inside of parentheses).</summary>
        public static List<Tok> Run(List<Tok> ts)
        {
            var o = new List<Tok>();
            List<Tok> limit = null;
            for (int i = 0; i < ts.Count; i++)
            {
                var t = ts[i];
                Tok next = i + 1 < ts.Count ? ts[i + 1] : null;
                if (t.K == TK.Group) { o.Add(Tok.G(Run(t.Kids))); continue; }
                // Only the dbo schema prefix is dropped, so dbo.Orders reaches SQLite as Orders
                // and any other schema prefix passes through unchanged. SQL Server resolves every
                // schema.
                if (t.IsName && t.U == "DBO" && next != null && next.IsOp(".")) { i++; continue; }
                if (t.K == TK.Word)
                {
                    bool objectName = o.Count > 0 && (o[o.Count - 1].Is("INTO") || o[o.Count - 1].Is("FROM") || o[o.Count - 1].Is("JOIN")
                        || o[o.Count - 1].Is("UPDATE") || o[o.Count - 1].Is("TABLE") || o[o.Count - 1].Is("REFERENCES") || o[o.Count - 1].Is("ON"));
                    if (!objectName && next != null && next.K == TK.Group && Function(t, next.Kids, o)) { i++; continue; }
                    string u = t.U;
                    if ((u == "INFORMATION_SCHEMA" || u == "SYS") && next != null && next.IsOp(".") && i + 2 < ts.Count
                        && Catalog.TryGetValue(u + "." + ts[i + 2].T, out string view))
                    {
                        o.Add(new Tok(TK.Raw, view));
                        i += 2;
                        continue;
                    }
                    if (u == "TOP" && o.Count > 0 && (o[o.Count - 1].Is("SELECT") || o[o.Count - 1].Is("DISTINCT") || o[o.Count - 1].Is("ALL")) && next != null)
                    {
                        if (limit != null) throw new SqlServerStandInException("The SQL Server stand-in supports one TOP per query level.");
                        limit = next.K == TK.Group ? One(Tok.G(Run(next.Kids))) : One(next);
                        i++;
                        // SQL Server accepts TOP ... PERCENT and TOP ... WITH TIES, but this stub
                        // throws instead. TOP is also only recognized right after SELECT, DISTINCT
                        // or ALL, so a TOP on DELETE, UPDATE or INSERT is never turned into LIMIT.
                        // SQL Server supports TOP in those statements.
                        if (i + 1 < ts.Count && (ts[i + 1].Is("PERCENT") || ts[i + 1].Is("WITH")))
                            throw new SqlServerStandInException("TOP ... PERCENT / WITH TIES is not supported by the SQL Server stand-in.");
                        continue;
                    }
                    if (u == "CURRENT_TIMESTAMP") { o.AddRange(Call("ss_getdate")); continue; }
                    // A WITH group made only of names, with at least one lock hint such as NOLOCK,
                    // is dropped and has no effect here. SQL Server applies these hints to its
                    // locking.
                    if (u == "WITH" && next != null && next.K == TK.Group && next.Kids.All(k => k.IsName || k.IsOp(","))
                        && next.Kids.Any(k => k.Is("NOLOCK") || k.Is("READUNCOMMITTED") || k.Is("ROWLOCK") || k.Is("UPDLOCK") || k.Is("HOLDLOCK")))
                    {
                        i++;
                        continue;
                    }
                }
                if (t.K == TK.Param && t.T.StartsWith("@@"))
                {
                    switch (t.U)
                    {
                        case "@@ROWCOUNT": o.Add(new Tok(TK.Param, "@__rowcount")); break;
                        // @@IDENTITY and SCOPE_IDENTITY both become last_insert_rowid, so the stub
                        // cannot tell them apart. In SQL Server, @@IDENTITY also reflects identity
                        // values inserted in other scopes, such as by triggers.
                        case "@@IDENTITY": o.AddRange(Call("last_insert_rowid")); break;
                        // @@DATEFIRST is fixed at 7 here. SQL Server reports the session's SET
                        // DATEFIRST or language setting, with 7 being the us_english default.
                        case "@@DATEFIRST": o.Add(new Tok(TK.Num, "7")); break;
                        // @@SPID is always 1 here, while SQL Server returns the session id of the
                        // current connection.
                        case "@@SPID": o.Add(new Tok(TK.Num, "1")); break;
                        case "@@VERSION": o.Add(new Tok(TK.Str, "SQL Server stand-in on SQLite")); break;
                        // Any other @@ function throws here, including @@TRANCOUNT and @@ERROR,
                        // which SQL Server defines.
                        default: throw new SqlServerStandInException(t.T + " is not supported by the SQL Server stand-in.");
                    }
                    continue;
                }
                o.Add(t);
            }
            if (limit != null)
            {
                o.Add(Tok.W("LIMIT"));
                o.AddRange(limit);
            }
            return Plus(o);
        }

        static bool Function(Tok name, List<Tok> kids, List<Tok> o)
        {
            string u = name.U;
            var args = kids.Count == 0 ? new List<List<Tok>>() : Lexer.SplitCommas(kids);
            switch (u)
            {
                case "CONVERT":
                    // The optional third CONVERT argument, the style, is never read, so the date
                    // and number formatting styles that SQL Server applies are ignored.
                    if (args.Count < 2) return false;
                    o.AddRange(Convert(args[0], Run(args[1])));
                    return true;
                case "CAST":
                    int asAt = kids.FindLastIndex(k => k.Is("AS"));
                    if (asAt < 0) return false;
                    o.AddRange(Convert(kids.Skip(asAt + 1).ToList(), Run(kids.Take(asAt).ToList())));
                    return true;
                case "DATEPART": case "DATEADD": case "DATEDIFF":
                    var rest = args.Skip(1).Select(Run).ToList();
                    rest.Insert(0, One(new Tok(TK.Str, args[0][0].T.ToLowerInvariant())));
                    o.AddRange(Call("ss_" + u.ToLowerInvariant(), rest.ToArray()));
                    return true;
                case "YEAR": case "MONTH": case "DAY":
                    if (args.Count != 1) return false;
                    o.AddRange(Call("ss_datepart", One(new Tok(TK.Str, u.ToLowerInvariant())), Run(args[0])));
                    return true;
                case "ROUND":
                    if (args.Count != 3) return false;
                    o.AddRange(Call("ss_round", args.Select(Run).ToArray()));
                    return true;
                case "OBJECT_ID":
                    // Only a single string literal is accepted here, and a second object-type
                    // argument is ignored. Only tables and views can be found, whereas SQL Server
                    // filters by that type and also finds procedures, functions and other objects.
                    if (args.Count < 1 || args[0].Count != 1 || args[0][0].K != TK.Str) return false;
                    string obj = args[0][0].T.Replace("[", "").Replace("]", "");
                    if (obj.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) obj = obj.Substring(4);
                    o.Add(new Tok(TK.Raw, "(SELECT rowid FROM sqlite_master WHERE type IN ('table', 'view') AND name = '" + obj.Replace("'", "''") + "' COLLATE NOCASE)"));
                    return true;
            }
            if (!Renamed.TryGetValue(u, out string to)) return false;
            o.AddRange(Call(to, args.Select(Run).ToArray()));
            return true;
        }

        /// <summary>CONVERT(type, expr) / CAST(expr AS type).</summary>
        static List<Tok> Convert(List<Tok> type, List<Tok> expr)
        {
            string ty = type[0].U;
            switch (ty)
            {
                case "BIT": return Call("ss_bit", expr);
                case "TINYINT": case "SMALLINT": case "INT": case "BIGINT": return Call("ss_int", expr);
                case "DECIMAL": case "NUMERIC":
                    var size = type.Count > 1 && type[1].K == TK.Group ? Lexer.SplitCommas(type[1].Kids) : null;
                    string scale = size != null && size.Count > 1 ? size[1][0].T : "0";
                    return Call("ss_decimal", expr, One(new Tok(TK.Num, scale)));
                case "MONEY": case "SMALLMONEY": return Call("ss_decimal", expr, One(new Tok(TK.Num, "4")));
                case "FLOAT": case "REAL": return Call("ss_real", expr);
                // The length of a string type, as in VARCHAR(3), is not passed to ss_str, whereas
                // SQL Server truncates the value to that length.
                case "CHAR": case "VARCHAR": case "NCHAR": case "NVARCHAR": case "TEXT": case "NTEXT": case "SYSNAME":
                    return Call("ss_str", expr);
                case "DATE": return Call("ss_date", expr);
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": return Call("ss_datetime", expr);
                case "UNIQUEIDENTIFIER": return Call("ss_guid", expr);
                // Binary and variant target types return the expression unchanged in parentheses,
                // while SQL Server converts the value, for example turning a string into its
                // bytes.
                case "BINARY": case "VARBINARY": case "IMAGE": case "ROWVERSION": case "TIMESTAMP": case "SQL_VARIANT":
                    return One(Tok.G(expr));
            }
            throw new SqlServerStandInException("CONVERT to " + ty + " is not supported by the SQL Server stand-in.");
        }

        // ---- T-SQL "+" (adds numbers, concatenates strings) -> ss_add(a, b) ----

        static int Unit(List<Tok> o, int i)
        {
            if (i >= o.Count) return -1;
            var t = o[i];
            if (t.IsOp("-") || t.IsOp("+") || t.IsOp("~")) return Unit(o, i + 1);
            if (t.K == TK.Str || t.K == TK.Num || t.K == TK.Param || t.K == TK.Raw || t.K == TK.Group) return i + 1;
            if (t.Is("NULL")) return i + 1;
            if (t.Is("CASE"))
            {
                int depth = 0;
                for (int j = i; j < o.Count; j++)
                {
                    if (o[j].Is("CASE")) depth++;
                    else if (o[j].Is("END") && --depth == 0) return j + 1;
                }
                return -1;
            }
            if (t.K == TK.Word && Keywords.Contains(t.T)) return -1;
            if (t.K == TK.Word && i + 1 < o.Count && o[i + 1].K == TK.Group) return i + 2;
            if (!t.IsName) return -1;
            int k = i + 1;
            while (k + 1 < o.Count && o[k].IsOp(".") && o[k + 1].IsName) k += 2;
            return k;
        }

        static bool Arith(Tok t) { return t.K == TK.Op && (t.T == "+" || t.T == "-" || t.T == "*" || t.T == "/" || t.T == "%"); }

        static List<Tok> Plus(List<Tok> o)
        {
            if (!o.Any(t => t.IsOp("+"))) return o;
            o = PlusInCase(o);
            var r = new List<Tok>();
            int i = 0;
            while (i < o.Count)
            {
                int e = Unit(o, i);
                if (e < 0) { r.Add(o[i++]); continue; }
                var seq = new List<List<Tok>> { o.GetRange(i, e - i) };
                var ops = new List<string>();
                while (e < o.Count && Arith(o[e]))
                {
                    int e2 = Unit(o, e + 1);
                    if (e2 < 0) break;
                    ops.Add(o[e].T);
                    seq.Add(o.GetRange(e + 1, e2 - e - 1));
                    e = e2;
                }
                if (!ops.Contains("+"))
                {
                    r.AddRange(o.GetRange(i, e - i));
                    i = e;
                    continue;
                }
                // terms joined by + and -, each a product of units
                var terms = new List<List<Tok>> { new List<Tok>(seq[0]) };
                var termOps = new List<string>();
                for (int k = 0; k < ops.Count; k++)
                {
                    if (ops[k] == "+" || ops[k] == "-") { termOps.Add(ops[k]); terms.Add(new List<Tok>(seq[k + 1])); }
                    else { var last = terms[terms.Count - 1]; last.Add(Tok.Op(ops[k])); last.AddRange(seq[k + 1]); }
                }
                var acc = terms[0];
                for (int k = 0; k < termOps.Count; k++)
                {
                    var term = terms[k + 1];
                    if (termOps[k] == "-" || Numeric(acc) || Numeric(term))
                    {
                        var g = new List<Tok>(acc) { Tok.Op(termOps[k]) };
                        g.AddRange(term);
                        acc = One(Tok.G(g));
                    }
                    else acc = Call("ss_add", acc, term);
                }
                r.AddRange(acc);
                i = e;
            }
            return r;
        }

        // A CASE is one unit of the sum around it; the "+" of its WHEN/THEN/ELSE parts (THEN @p + [Nome])
        // are translated inside it.
        static List<Tok> PlusInCase(List<Tok> o)
        {
            var r = new List<Tok>();
            for (int i = 0; i < o.Count; i++)
            {
                int e = o[i].Is("CASE") ? Unit(o, i) : -1;
                if (e < 0) { r.Add(o[i]); continue; }
                r.Add(o[i]);
                r.AddRange(Plus(o.GetRange(i + 1, e - i - 2)));
                r.Add(o[e - 1]);
                i = e - 1;
            }
            return r;
        }

        static bool Numeric(List<Tok> term)
        {
            if (term.Any(Arith)) return true;
            var t = term[0];
            if (term.Count == 1 && t.K == TK.Num) return true;
            if (term.Count == 1 && t.K == TK.Group) return t.Kids.Count > 0 && Numeric(t.Kids);
            return term.Count == 2 && t.K == TK.Word && NumericFunctions.Contains(t.T);
        }
    }
}
