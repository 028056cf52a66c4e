// Part of the SQL Server stand-in (see SqlServerStandIn.cs): runs the statements of one batch
// on SQLite, translating DDL of a T-SQL schema script and keeping @@ROWCOUNT and variables.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class Batch
    {
        readonly SqlServerStandInConnection cn;
        readonly Dictionary<string, object> vars;
        readonly int timeout;
        long rowcount;
        bool returned;
        public readonly List<ResultSet> Sets = new List<ResultSet>();
        public int Affected = -1;

        public Batch(SqlServerStandInConnection cn, Dictionary<string, object> vars, int timeout)
        {
            this.cn = cn;
            this.vars = vars;
            this.timeout = timeout;
        }

        static Tok W(string t) { return Tok.W(t); }
        static string Quote(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }
        static SqlServerStandInException NotSupported(string what) { return new SqlServerStandInException(what + " is not supported by the SQL Server stand-in."); }

        public void Run(string text) { Exec(Parser.Parse(Lexer.Tokenize(text))); }

        void Exec(List<Stmt> stmts)
        {
            foreach (var s in stmts)
            {
                if (returned) return;
                if (s is IfStmt f)
                {
                    var q = new List<Tok> { W("SELECT"), W("CASE"), W("WHEN") };
                    q.AddRange(f.Cond);
                    q.AddRange(new[] { W("THEN"), new Tok(TK.Num, "1"), W("ELSE"), new Tok(TK.Num, "0"), W("END") });
                    bool yes = Convert.ToInt64(Query(Xlate.Run(q), false).Rows[0][0]) == 1;
                    if (yes) Exec(f.Then);
                    else if (f.Else != null) Exec(f.Else);
                }
                else Simple(((SimpleStmt)s).Toks);
            }
        }

        void Simple(List<Tok> ts)
        {
            string head = ts[0].U;
            switch (head)
            {
                case "SELECT":
                    if (ts.Count > 2 && ts[1].K == TK.Param && ts[2].IsOp("="))
                    {
                        var q = new List<Tok> { W("SELECT") };
                        q.AddRange(ts.Skip(3));
                        // The variable gets the first row's value, or DBNull when there is no row;
                        // SQL Server instead assigns from the last row when the query returns
                        // several, and leaves the variable unchanged when it returns none.
                        vars[ts[1].T] = First(Query(Xlate.Run(q), false));
                        return;
                    }
                    Query(Xlate.Run(ts), true);
                    return;
                case "WITH":
                    Query(Xlate.Run(ts), true);
                    return;
                case "INSERT":
                    var ins = new List<Tok>(ts);
                    if (!ins[1].Is("INTO")) ins.Insert(1, W("INTO"));
                    if (ins.Any(t => t.Is("OUTPUT"))) throw NotSupported("INSERT ... OUTPUT");
                    NonQuery(Xlate.Run(ins), true);
                    return;
                case "UPDATE":
                    NonQuery(Xlate.Run(ts), true);
                    return;
                case "DELETE":
                    var del = new List<Tok>(ts);
                    if (!del[1].Is("FROM")) del.Insert(1, W("FROM"));
                    NonQuery(Xlate.Run(del), true);
                    return;
                case "TRUNCATE":
                    var tr = new List<Tok> { W("DELETE"), W("FROM") };
                    // TRUNCATE becomes a DELETE, so the AUTOINCREMENT counter in sqlite_sequence
                    // is not reset, unlike SQL Server, which reseeds the IDENTITY column.
                    tr.AddRange(ts.Skip(2));
                    NonQuery(Xlate.Run(tr), false);
                    return;
                case "DECLARE":
                    foreach (var part in Lexer.SplitCommas(ts.Skip(1).ToList()))
                    {
                        if (part.Count < 2 || part[0].K != TK.Param) throw new SqlServerStandInException("Incorrect syntax near 'DECLARE'.");
                        if (part[1].Is("TABLE") || part[1].Is("CURSOR")) throw NotSupported("DECLARE ... " + part[1].T);
                        int eq = part.FindIndex(t => t.IsOp("="));
                        vars[part[0].T] = eq < 0 ? DBNull.Value : Scalar(part.Skip(eq + 1));
                    }
                    return;
                case "SET":
                    // SET @x = expr; session options (NOCOUNT, ANSI_NULLS, IDENTITY_INSERT, ...) do nothing here
                    if (ts.Count > 2 && ts[1].K == TK.Param && ts[2].IsOp("=")) vars[ts[1].T] = Scalar(ts.Skip(3));
                    return;
                // PRINT sends no message and USE does not switch databases, unlike SQL Server;
                // statements keep running on the connection's current file.
                case "PRINT": case "USE":
                    return;
                case "RETURN":
                    returned = true;
                    return;
                case "BEGIN":
                    // Inside a transaction opened by BeginTransaction, BEGIN, COMMIT and ROLLBACK
                    // in the batch are ignored, whereas SQL Server nests BEGIN TRAN and a ROLLBACK
                    // there undoes the whole outer transaction.
                    if (cn.Tx == null) Sql("BEGIN IMMEDIATE");
                    return;
                case "COMMIT": case "ROLLBACK":
                    if (cn.Tx == null) Sql(head);
                    return;
                case "CREATE":
                    Create(ts);
                    return;
                case "ALTER":
                    Alter(ts);
                    return;
                case "DROP":
                    Drop(ts);
                    return;
                case "EXEC": case "EXECUTE":
                    throw new SqlServerStandInException("Could not find stored procedure '" + (ts.Count > 1 ? ts[1].T : "") + "' (the SQL Server stand-in runs no stored procedures).");
            }
            throw new SqlServerStandInException("Incorrect syntax near '" + ts[0].T + "' (statement not supported by the SQL Server stand-in).");
        }

        object Scalar(IEnumerable<Tok> expr)
        {
            var q = new List<Tok> { W("SELECT") };
            q.AddRange(expr);
            return First(Query(Xlate.Run(q), false));
        }

        static object First(ResultSet r) { return r.Rows.Count > 0 && r.Names.Length > 0 ? r.Rows[0][0] : DBNull.Value; }

        // ---- running SQL on SQLite ----

        static void ParamNames(List<Tok> ts, HashSet<string> acc)
        {
            foreach (var t in ts)
            {
                if (t.K == TK.Param) acc.Add(t.T);
                else if (t.K == TK.Group) ParamNames(t.Kids, acc);
            }
        }

        SqliteCommand Command(string text, List<Tok> toks)
        {
            var c = cn.Inner.CreateCommand();
            c.CommandText = text;
            // In SqlCommand a timeout of 0 means no limit; here it becomes one hour.
            c.CommandTimeout = timeout <= 0 ? 3600 : timeout;
            if (toks == null) return c;
            var names = new HashSet<string>(StringComparer.Ordinal);
            ParamNames(toks, names);
            foreach (var name in names)
            {
                object v;
                if (name == "@__rowcount") v = rowcount;
                else if (!vars.TryGetValue(name, out v))
                {
                    c.Dispose();
                    throw new SqlServerStandInException("Must declare the scalar variable \"" + name + "\".");
                }
                c.Parameters.Add(new SqliteParameter(name, Values.ToSqlite(v)));
            }
            return c;
        }

        /// <summary>
        /// The error SQL Server would raise for the same failure, as a SqlException with SQL Server's
        /// error number (the project reads Number, e.g. 547 for a row still referenced), built through
        /// System.Data's own internal factory; any other failure as a SqlServerStandInException.
        /// </summary>
        static Exception Failure(Exception e, string text)
        {
            string m = e.Message, verb = text.Split(' ')[0].ToUpperInvariant();
            int number = 0;
            string message = null;
            // Every UNIQUE failure gets 2627, including a unique index violation, where SQL Server
            // raises 2601. These messages also lack the constraint, table and key names that SQL
            // Server's messages give.
            if (m.Contains("FOREIGN KEY constraint failed") || m.Contains("CHECK constraint failed"))
            {
                number = 547;
                message = "The " + verb + " statement conflicted with a " + (m.Contains("CHECK") ? "CHECK" : verb == "DELETE" ? "REFERENCE" : "FOREIGN KEY") + " constraint.";
            }
            else if (m.Contains("UNIQUE constraint failed")) { number = 2627; message = "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key."; }
            else if (m.Contains("NOT NULL constraint failed")) { number = 515; message = "Cannot insert the value NULL into column; column does not allow nulls. " + verb + " fails."; }
            else if (m.Contains("no such table")) { number = 208; message = "Invalid object name: " + m.Substring(m.IndexOf("no such table", StringComparison.Ordinal)); }
            else if (m.Contains("no such column")) { number = 207; message = "Invalid column name: " + m.Substring(m.IndexOf("no such column", StringComparison.Ordinal)); }
            else if (m.Contains("database is locked") || m.Contains("database table is locked")) { number = 1222; message = "Lock request time out period exceeded."; }
            else if (e is FormatException || e is InvalidCastException) { number = 245; message = m; }
            else if (e is OverflowException) { number = 8115; message = "Arithmetic overflow error."; }
            message = (message ?? m) + Environment.NewLine + "(SQLite statement: " + text + ")";
            if (number != 0)
            {
                try { return SqlError(number, message, e); }
                catch (Exception) { /* System.Data without the internals this expects */ }
            }
            return new SqlServerStandInException(message, e);
        }

        static Exception SqlError(int number, string message, Exception inner)
        {
            const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            var values = new Dictionary<string, object>
            {
                { "infoNumber", number }, { "errorState", (byte)1 }, { "errorClass", (byte)16 }, { "server", "SqlServerStandIn" },
                { "errorMessage", message }, { "procedure", "" }, { "lineNumber", 1 }, { "win32ErrorCode", 0u }, { "exception", inner }
            };
            var ctor = typeof(SqlError).GetConstructors(Any).OrderByDescending(c => c.GetParameters().Length).First();
            var error = (SqlError)ctor.Invoke(ctor.GetParameters().Select(p => values.TryGetValue(p.Name, out object v) ? v : null).ToArray());
            var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            typeof(SqlErrorCollection).GetMethod("Add", Any).Invoke(errors, new object[] { error });
            var create = typeof(SqlException).GetMethods(Any).Where(x => x.Name == "CreateException").OrderBy(x => x.GetParameters().Length).First();
            return (Exception)create.Invoke(null, create.GetParameters().Select((p, i) => i == 0 ? errors : i == 1 ? (object)"10.50.1600" : null).ToArray());
        }

        ResultSet Query(List<Tok> toks, bool keep)
        {
            string text = Lexer.Emit(toks);
            var rs = new ResultSet();
            using (var c = Command(text, toks))
            {
                try
                {
                    using (var r = c.ExecuteReader())
                    {
                        int n = r.FieldCount;
                        rs.Names = new string[n];
                        rs.Decl = new string[n];
                        for (int i = 0; i < n; i++)
                        {
                            rs.Names[i] = r.GetName(i);
                            rs.Decl[i] = r.GetDataTypeName(i);
                        }
                        while (r.Read())
                        {
                            var row = new object[n];
                            for (int i = 0; i < n; i++) row[i] = r.GetValue(i) ?? DBNull.Value;
                            rs.Rows.Add(row);
                        }
                    }
                }
                catch (Exception e) when (!(e is SqlServerStandInException) && !(e is SqlException)) { throw Failure(e, text); }
            }
            rowcount = rs.Rows.Count;
            if (keep) Sets.Add(rs);
            return rs;
        }

        void NonQuery(List<Tok> toks, bool dml) { Sql(Lexer.Emit(toks), toks, dml); }

        void Sql(string text, List<Tok> toks = null, bool dml = false)
        {
            int n;
            using (var c = Command(text, toks))
            {
                try { n = c.ExecuteNonQuery(); }
                catch (Exception e) when (!(e is SqlServerStandInException) && !(e is SqlException)) { throw Failure(e, text); }
            }
            rowcount = dml ? n : 0;
            // NOCOUNT is ignored, so DML rows are counted even under SET NOCOUNT ON, where
            // SqlCommand.ExecuteNonQuery returns -1.
            if (dml) Affected = Math.Max(Affected, 0) + n;
        }

        // ---- DDL ----

        static string ObjectName(List<Tok> ts, ref int k)
        {
            string last = null;
            while (k < ts.Count && ts[k].IsName)
            {
                // Only the last part of a multi-part name is kept, so schema and database names
                // are dropped and dbo.T and x.T name one table, unlike SQL Server.
                last = ts[k++].T;
                if (k < ts.Count && ts[k].IsOp(".")) k++;
                else break;
            }
            if (last == null) throw new SqlServerStandInException("Incorrect syntax: object name expected.");
            return last;
        }

        void Create(List<Tok> ts)
        {
            int k = 1;
            if (ts[1].Is("OR") && ts.Count > 3 && ts[2].Is("ALTER") && ts[3].Is("VIEW"))
            {
                int n = 4;
                Sql("DROP VIEW IF EXISTS " + Quote(ObjectName(ts, ref n)));
                ts = new List<Tok>(ts);
                ts.RemoveRange(1, 2);
            }
            bool unique = false;
            while (k < ts.Count && (ts[k].Is("UNIQUE") || ts[k].Is("CLUSTERED") || ts[k].Is("NONCLUSTERED")))
                unique |= ts[k++].Is("UNIQUE");
            string what = k < ts.Count ? ts[k].U : "";
            switch (what)
            {
                case "TABLE":
                    CreateTable(ts, k + 1);
                    return;
                case "VIEW":
                    var v = new List<Tok>(ts);
                    int w = v.FindIndex(t => t.Is("WITH"));
                    int a = v.FindIndex(t => t.Is("AS"));
                    // Options between WITH and AS, such as SCHEMABINDING, are removed, so the view
                    // does not bind its tables as it would in SQL Server.
                    if (w > 0 && w < a) v.RemoveRange(w, a - w);
                    NonQuery(Xlate.Run(v), false);
                    return;
                case "INDEX":
                    k++;
                    string name = ObjectName(ts, ref k);
                    if (k >= ts.Count || !ts[k].Is("ON")) throw new SqlServerStandInException("Incorrect syntax near 'INDEX'.");
                    k++;
                    string table = ObjectName(ts, ref k);
                    var cols = ts[k++];
                    string where = "";
                    // Clauses after the columns other than WHERE, such as WITH options or an ON
                    // filegroup, are skipped, and CLUSTERED does not change the stored order,
                    // unlike SQL Server.
                    while (k < ts.Count)
                    {
                        if (ts[k].Is("WHERE"))
                        {
                            int e = ts.FindIndex(k + 1, t => t.Is("WITH") || t.Is("ON"));
                            if (e < 0) e = ts.Count;
                            where = " WHERE " + Lexer.Emit(Xlate.Run(ts.GetRange(k + 1, e - k - 1)));
                            k = e;
                        }
                        else k++;
                    }
                    Sql("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + Quote(table + "_" + name) + " ON " + Quote(table)
                        + " (" + Lexer.Emit(Xlate.Run(cols.Kids)) + ")" + where);
                    return;
                // CREATE DATABASE and CREATE SCHEMA do nothing here, unlike SQL Server; a database
                // file is made when a connection opens it.
                case "DATABASE": case "SCHEMA":
                    return;
            }
            throw NotSupported("CREATE " + what);
        }

        void CreateTable(List<Tok> ts, int k)
        {
            string table = ObjectName(ts, ref k);
            if (k >= ts.Count || ts[k].K != TK.Group) throw new SqlServerStandInException("Incorrect syntax near '" + table + "'.");
            var defs = Lexer.SplitCommas(ts[k].Kids);
            string identity = defs.Where(d => d.Any(t => t.Is("IDENTITY"))).Select(d => d[0].T).FirstOrDefault();
            bool identityKey = false;
            foreach (var d in defs)
            {
                int j = d[0].Is("CONSTRAINT") ? 2 : 0;
                if (!d[j].Is("PRIMARY")) continue;
                var cols = Lexer.SplitCommas(d.First(t => t.K == TK.Group).Kids);
                identityKey = identity != null && cols.Count == 1 && string.Equals(cols[0][0].T, identity, StringComparison.OrdinalIgnoreCase);
            }
            var parts = new List<string>();
            var after = new List<string>();
            foreach (var d in defs)
            {
                int j = d[0].Is("CONSTRAINT") ? 2 : 0;
                string u = d[j].K == TK.Word ? d[j].U : "";
                var group = d.Skip(j).FirstOrDefault(t => t.K == TK.Group);
                if (u == "PRIMARY" || u == "UNIQUE")
                {
                    if (u == "PRIMARY" && identityKey) continue;
                    parts.Add((u == "PRIMARY" ? "PRIMARY KEY (" : "UNIQUE (") + Lexer.Emit(Xlate.Run(group.Kids)) + ")");
                }
                else if (u == "FOREIGN")
                {
                    var fk = d.Skip(j).ToList();
                    int nfr = fk.FindIndex(t => t.Is("NOT"));
                    if (nfr > 0) fk.RemoveRange(nfr, fk.Count - nfr);
                    parts.Add(Lexer.Emit(Xlate.Run(fk)));
                }
                else if (u == "CHECK") parts.Add("CHECK (" + Lexer.Emit(Xlate.Run(group.Kids)) + ")");
                else if (u == "INDEX")
                    after.Add("CREATE INDEX " + Quote(table + "_" + d[j + 1].T) + " ON " + Quote(table) + " (" + Lexer.Emit(Xlate.Run(group.Kids)) + ")");
                else parts.Add(Column(d, table, identityKey, after));
            }
            Sql("CREATE TABLE " + Quote(table) + " (" + string.Join(", ", parts) + ")");
            foreach (var s in after) Sql(s);
        }

        static string Decl(string type, List<Tok> args)
        {
            // Types only pick SQLite's affinity by the word the name starts with, so lengths are
            // not enforced and DECIMAL and MONEY are stored as floating point, unlike SQL Server's
            // exact decimals and length checks.
            switch (type)
            {
                case "BIT": return "INT_bit";
                case "TINYINT": return "INT_tinyint";
                case "SMALLINT": return "INT_smallint";
                case "INT": return "INT_int";
                case "BIGINT": return "INT_bigint";
                case "DECIMAL": case "NUMERIC":
                    var size = args == null ? null : Lexer.SplitCommas(args);
                    return "REAL_decimal_" + (size != null && size.Count > 1 ? size[1][0].T : "0");
                case "MONEY": case "SMALLMONEY": return "REAL_decimal_4";
                case "FLOAT": return "REAL_float";
                case "REAL": return "REAL_real";
                case "DATE": return "TEXT_date";
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": return "TEXT_datetime";
                case "DATETIMEOFFSET": return "TEXT_datetimeoffset";
                case "TIME": return "TEXT_time";
                case "UNIQUEIDENTIFIER": return "TEXT_guid";
                case "CHAR": case "VARCHAR": case "NCHAR": case "NVARCHAR": case "TEXT": case "NTEXT": case "XML": case "SYSNAME":
                    return "TEXT_string";
                case "BINARY": case "VARBINARY": case "IMAGE": return "BLOB_binary";
                case "ROWVERSION": case "TIMESTAMP": return "BLOB_rowversion";
                case "SQL_VARIANT": return "BLOB_variant";
            }
            throw NotSupported("Column type " + type);
        }

        /// <summary>A column definition; identity keys become INTEGER PRIMARY KEY AUTOINCREMENT and
        /// rowversion columns get a new random 8-byte value on insert (default) and update (trigger).</summary>
        static string Column(List<Tok> d, string table, bool identityKey, List<string> after)
        {
            string name = d[0].T, q = Quote(name);
            if (d.Count > 2 && d[1].Is("AS"))
                return q + " AS (" + Lexer.Emit(Xlate.Run(d[2].K == TK.Group ? d[2].Kids : d.Skip(2).Where(t => !t.Is("PERSISTED")).ToList())) + ")";
            int j = 1;
            string type = d[j++].U;
            List<Tok> args = null;
            if (j < d.Count && d[j].K == TK.Group) args = d[j++].Kids;
            string decl = Decl(type, args);
            bool identity = false, notNull = false, pk = false, unique = false;
            long seed = 1;
            string dflt = null;
            var extra = new List<string>();
            while (j < d.Count)
            {
                var t = d[j];
                switch (t.U)
                {
                    case "IDENTITY":
                        identity = true;
                        j++;
                        // Only the seed is read and the increment is ignored, so each new key is
                        // one more than the largest ever used, unlike SQL Server's IDENTITY(seed,
                        // increment).
                        if (j < d.Count && d[j].K == TK.Group) seed = long.Parse(Lexer.SplitCommas(d[j++].Kids)[0][0].T);
                        break;
                    case "NOT":
                        if (j + 1 < d.Count && d[j + 1].Is("NULL")) { notNull = true; j += 2; }
                        else j += 3; // NOT FOR REPLICATION
                        break;
                    case "PRIMARY": pk = true; j += 2; break;
                    case "UNIQUE": unique = true; j++; break;
                    case "CONSTRAINT": case "COLLATE": j += 2; break;
                    case "NULL": case "CLUSTERED": case "NONCLUSTERED": case "ASC": case "DESC":
                    case "ROWGUIDCOL": case "SPARSE": case "FILESTREAM": case "PERSISTED":
                        j++;
                        break;
                    case "DEFAULT":
                        var e = new List<Tok> { d[++j] };
                        if ((d[j].K == TK.Word || d[j].IsOp("-")) && j + 1 < d.Count && (d[j + 1].K == TK.Group || d[j + 1].K == TK.Num)) e.Add(d[++j]);
                        j++;
                        dflt = "DEFAULT (" + Lexer.Emit(Xlate.Run(e)) + ")";
                        break;
                    case "CHECK":
                        extra.Add("CHECK (" + Lexer.Emit(Xlate.Run(d[j + 1].Kids)) + ")");
                        j += 2;
                        break;
                    case "REFERENCES":
                        int s = j++;
                        while (j < d.Count && (d[j].IsName && !d[j].Is("ON") || d[j].IsOp("."))) j++;
                        if (j < d.Count && d[j].K == TK.Group) j++;
                        while (j + 1 < d.Count && d[j].Is("ON")) j += d[j + 2].Is("NO") || d[j + 2].Is("SET") ? 4 : 3;
                        extra.Add(Lexer.Emit(Xlate.Run(d.GetRange(s, j - s))));
                        break;
                    default:
                        throw NotSupported("Column option " + t.T);
                }
            }
            if (identity)
            {
                if (!pk && !identityKey) throw NotSupported("An IDENTITY column that is not the single-column primary key");
                if (seed != 1) after.Add("INSERT INTO sqlite_sequence (name, seq) VALUES ('" + table.Replace("'", "''") + "', " + (seed - 1) + ")");
                return q + " INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL " + string.Join(" ", extra);
            }
            var b = q + " " + decl;
            if (decl == "TEXT_string" || decl == "TEXT_guid") b += " COLLATE NOCASE";
            if (notNull) b += " NOT NULL";
            if (pk) b += " PRIMARY KEY";
            if (unique) b += " UNIQUE";
            if (decl == "BLOB_rowversion")
            {
                // A rowversion here is random rather than SQL Server's database-wide increasing
                // value, so two values cannot be compared for order.
                dflt = "DEFAULT (randomblob(8))";
                after.Add("CREATE TRIGGER " + Quote(table + "_" + name + "_rowversion") + " AFTER UPDATE ON " + Quote(table)
                    + " FOR EACH ROW BEGIN UPDATE " + Quote(table) + " SET " + q + " = randomblob(8) WHERE rowid = NEW.rowid; END");
            }
            if (decl == "TEXT_datetime" || decl == "TEXT_date")
            {
                // a date written as text in another form ('2024-01-31', a seed row) is stored in the
                // one form that sorts and compares as dates
                foreach (var ev in new[] { "INSERT", "UPDATE OF " + q })
                    after.Add("CREATE TRIGGER " + Quote(table + "_" + name + "_" + ev.Split(' ')[0].ToLowerInvariant()) + " AFTER " + ev + " ON " + Quote(table)
                        + " FOR EACH ROW WHEN typeof(NEW." + q + ") = 'text' AND length(NEW." + q + ") <> 27 BEGIN UPDATE " + Quote(table)
                        + " SET " + q + " = ss_datetime(NEW." + q + ") WHERE rowid = NEW.rowid; END");
            }
            if (dflt != null) b += " " + dflt;
            return b + (extra.Count > 0 ? " " + string.Join(" ", extra) : "");
        }

        void Alter(List<Tok> ts)
        {
            if (!ts[1].Is("TABLE")) throw NotSupported("ALTER " + ts[1].T);
            int k = 2;
            string table = ObjectName(ts, ref k);
            if (k < ts.Count && ts[k].Is("WITH")) k += 2;
            string op = k < ts.Count ? ts[k].U : "";
            if (op == "ADD")
            {
                foreach (var def in Lexer.SplitCommas(ts.Skip(k + 1).ToList()))
                {
                    // SQLite cannot add constraints to a table: constraints added later (FOREIGN KEY, CHECK,
                    // DEFAULT ... FOR) are not enforced here.
                    if (def[0].Is("CONSTRAINT") || def[0].Is("PRIMARY") || def[0].Is("FOREIGN") || def[0].Is("UNIQUE") || def[0].Is("CHECK") || def[0].Is("DEFAULT"))
                        continue;
                    var after = new List<string>();
                    Sql("ALTER TABLE " + Quote(table) + " ADD COLUMN " + Column(def, table, false, after));
                    foreach (var s in after) Sql(s);
                }
                return;
            }
            if (op == "DROP" && k + 1 < ts.Count && ts[k + 1].Is("COLUMN"))
            {
                foreach (var c in Lexer.SplitCommas(ts.Skip(k + 2).ToList()))
                    Sql("ALTER TABLE " + Quote(table) + " DROP COLUMN " + Quote(c[0].T));
                return;
            }
            // Dropping, enabling or disabling a constraint does nothing here, unlike SQL Server.
            if (op == "DROP" || op == "CHECK" || op == "NOCHECK") return; // constraints
            throw NotSupported("ALTER TABLE ... " + op);
        }

        void Drop(List<Tok> ts)
        {
            string what = ts[1].U;
            if (what == "TABLE" || what == "VIEW")
            {
                NonQuery(Xlate.Run(ts), false);
                return;
            }
            if (what == "INDEX")
            {
                int k = 2;
                if (ts[k].Is("IF")) k += 2;
                string name = ObjectName(ts, ref k);
                k++;
                string table = ObjectName(ts, ref k);
                Sql("DROP INDEX IF EXISTS " + Quote(table + "_" + name));
                return;
            }
            if (what == "PROCEDURE" || what == "PROC" || what == "FUNCTION") return;
            throw NotSupported("DROP " + what);
        }
    }
}
