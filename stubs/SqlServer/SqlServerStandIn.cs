// Stand-in for Microsoft SQL Server (System.Data.SqlClient) in this repository.
// SQL Server cannot run here, so this small ADO.NET provider takes the T-SQL that LINQ to SQL
// (System.Data.Linq) and the project's own code send, translates it to SQLite (TSqlTranslator.cs)
// and runs it through Mono.Data.Sqlite on Debian's libsqlite3. One database is one SQLite file
// <Data Source>/<Initial Catalog>.sqlite. Every answer is computed by SQLite from the stored data.
// Registration: invariant name "SqlServerStandIn",
// type "SqlServerStandIn.SqlServerStandInFactory, SqlServerStandIn".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        public override DbConnection CreateConnection() { return new SqlServerStandInConnection(); }
        public override DbCommand CreateCommand() { return new SqlServerStandInCommand(); }
        public override DbParameter CreateParameter() { return new SqlServerStandInParameter(); }
        /// <summary>
        /// A plain DbConnectionStringBuilder, unlike SqlClientFactory, which gives a
        /// SqlConnectionStringBuilder with typed keys.
        /// </summary>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new DbConnectionStringBuilder(); }
        public override DbDataAdapter CreateDataAdapter() { return new SqlServerStandInDataAdapter(); }
    }

    /// <summary>Errors of the stand-in, as SqlException would be a DbException.</summary>
    public sealed class SqlServerStandInException : DbException
    {
        public SqlServerStandInException(string message, Exception inner = null) : base(message, inner) { }
    }

    public sealed class SqlServerStandInDataAdapter : DbDataAdapter { }

    public sealed class SqlServerStandInConnection : DbConnection
    {
        static readonly object FunctionsLock = new object();
        static bool functionsRegistered;

        string connectionString = "";
        string folder = "";
        string database = "master";
        ConnectionState state = ConnectionState.Closed;
        internal SqliteConnection Inner;
        internal SqlServerStandInTransaction Tx;

        public SqlServerStandInConnection() { }
        public SqlServerStandInConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                if (state != ConnectionState.Closed) throw new InvalidOperationException("The ConnectionString property cannot be changed while the connection is open.");
                var b = new DbConnectionStringBuilder { ConnectionString = value ?? "" };
                folder = First(b, "Data Source", "Server", "Address", "Addr", "Network Address") ?? "";
                database = First(b, "Initial Catalog", "Database") ?? "master";
                connectionString = value ?? "";
            }
        }

        static string First(DbConnectionStringBuilder b, params string[] keys)
        {
            foreach (var k in keys)
                if (b.TryGetValue(k, out object v) && v != null && v.ToString().Length > 0) return v.ToString();
            return null;
        }

        public override string Database { get { return database; } }
        public override string DataSource { get { return folder; } }
        /// <summary>SQL Server 2008 R2: LINQ to SQL then writes its SQL Server 2008 dialect.</summary>
        public override string ServerVersion { get { return "10.50.1600"; } }
        public override ConnectionState State { get { return state; } }
        /// <summary>
        /// Always 15, whatever Connect Timeout the connection string sets, unlike SqlConnection.
        /// </summary>
        public override int ConnectionTimeout { get { return 15; } }

        /// <summary>The SQLite file of the current database.</summary>
        public string FilePath
        {
            get
            {
                string dir = folder.Replace("|DataDirectory|", (AppDomain.CurrentDomain.GetData("DataDirectory") as string) ?? AppDomain.CurrentDomain.BaseDirectory);
                if (!Path.IsPathRooted(dir)) dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
                return Path.Combine(dir, database + ".sqlite");
            }
        }

        public override void Open()
        {
            if (state == ConnectionState.Open) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            lock (FunctionsLock)
            {
                if (!functionsRegistered) { StandInFunctions.Register(); functionsRegistered = true; }
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // "Journal Mode=Default": Mono.Data.Sqlite would otherwise switch the file back to DELETE mode on every open.
            var inner = new SqliteConnection("Data Source=" + path + ";Version=3;Journal Mode=Default;Default Timeout=60");
            inner.Open();
            try
            {
                using (var c = inner.CreateCommand())
                {
                    c.CommandText = "PRAGMA busy_timeout = 60000";
                    c.ExecuteNonQuery();
                    c.CommandText = "PRAGMA journal_mode = WAL";
                    c.ExecuteNonQuery();
                    c.CommandText = "PRAGMA foreign_keys = ON";
                    c.ExecuteNonQuery();
                }
            }
            catch
            {
                inner.Dispose();
                throw;
            }
            Inner = inner;
            state = ConnectionState.Open;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (state == ConnectionState.Closed) return;
            if (Tx != null)
            {
                try { Tx.Rollback(); } catch (Exception) { Tx = null; }
            }
            Inner.Dispose();
            Inner = null;
            state = ConnectionState.Closed;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName)
        {
            if (string.IsNullOrWhiteSpace(databaseName)) throw new ArgumentException("Database name is not valid.", nameof(databaseName));
            bool open = state == ConnectionState.Open;
            // Changing the database closes and reopens the SQLite connection, which rolls back an
            // open transaction, unlike SqlConnection, which switches within the same session.
            if (open) Close();
            database = databaseName;
            if (open) Open();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (state != ConnectionState.Open) throw new InvalidOperationException("BeginTransaction requires an open and available Connection.");
            if (Tx != null) throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
            // Every level takes the write lock at once: a unit of work that reads and then writes
            // cannot then fail to upgrade its lock while another connection writes.
            ExecRaw("BEGIN IMMEDIATE");
            // The isolation level is only recorded and reported back; every level runs the same
            // way on SQLite.
            Tx = new SqlServerStandInTransaction(this, isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel);
            return Tx;
        }

        internal void ExecRaw(string sql)
        {
            using (var c = Inner.CreateCommand())
            {
                c.CommandText = sql;
                c.ExecuteNonQuery();
            }
        }

        protected override DbCommand CreateDbCommand() { return new SqlServerStandInCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlServerStandInTransaction : DbTransaction
    {
        SqlServerStandInConnection connection;
        readonly IsolationLevel level;

        internal SqlServerStandInTransaction(SqlServerStandInConnection connection, IsolationLevel level)
        {
            this.connection = connection;
            this.level = level;
        }

        /// <summary>Null once committed or rolled back, as with SqlTransaction.</summary>
        protected override DbConnection DbConnection { get { return connection; } }
        public override IsolationLevel IsolationLevel { get { return level; } }
        internal bool Completed { get { return connection == null; } }

        public override void Commit() { End("COMMIT"); }
        public override void Rollback() { End("ROLLBACK"); }

        void End(string sql)
        {
            if (connection == null) throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            var c = connection;
            connection = null;
            c.Tx = null;
            c.ExecRaw(sql);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && connection != null && connection.State == ConnectionState.Open)
            {
                try { Rollback(); } catch (SqliteException) { }
            }
            base.Dispose(disposing);
        }
    }

    public sealed class SqlServerStandInParameter : DbParameter
    {
        DbType? dbType;
        string name = "";
        object value;

        public SqlServerStandInParameter() { }
        public SqlServerStandInParameter(string name, object value) { ParameterName = name; Value = value; }

        public override DbType DbType
        {
            get { return dbType ?? Infer(value); }
            set { dbType = value; }
        }
        public override void ResetDbType() { dbType = null; }
        /// <summary>
        /// Direction is stored but unused, because the command passes on only Value, so output and
        /// return-value parameters are never filled in, unlike SqlParameter. Size, Precision and
        /// Scale likewise do not truncate or round anything.
        /// </summary>
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get { return name; } set { name = value ?? ""; } }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get { return value; } set { this.value = value; } }
        public override byte Precision { get; set; }
        public override byte Scale { get; set; }

        static DbType Infer(object v)
        {
            switch (v)
            {
                case null: case DBNull _: case string _: return DbType.String;
                case bool _: return DbType.Boolean;
                case byte _: return DbType.Byte;
                case short _: return DbType.Int16;
                case int _: return DbType.Int32;
                case long _: return DbType.Int64;
                case decimal _: return DbType.Decimal;
                case double _: return DbType.Double;
                case float _: return DbType.Single;
                case DateTime _: return DbType.DateTime;
                case DateTimeOffset _: return DbType.DateTimeOffset;
                case TimeSpan _: return DbType.Time;
                case Guid _: return DbType.Guid;
                case byte[] _: return DbType.Binary;
                default: return DbType.Object;
            }
        }
    }

    public sealed class SqlServerStandInParameterCollection : DbParameterCollection
    {
        readonly List<DbParameter> items = new List<DbParameter>();

        static string Bare(string n) { return (n ?? "").TrimStart('@'); }

        public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
        public SqlServerStandInParameter AddWithValue(string parameterName, object value)
        {
            var p = new SqlServerStandInParameter(parameterName, value);
            items.Add(p);
            return p;
        }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains((DbParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override int Count { get { return items.Count; } }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName)
        {
            int i = IndexOf(parameterName);
            if (i < 0) throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + parameterName + "' is not contained by this SqlParameterCollection.");
            return items[i];
        }
        public override int IndexOf(object value) { return items.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName)
        {
            return items.FindIndex(p => string.Equals(Bare(p.ParameterName), Bare(parameterName), StringComparison.OrdinalIgnoreCase));
        }
        public override void Insert(int index, object value) { items.Insert(index, (DbParameter)value); }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override void Remove(object value) { items.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = value; }
        public override object SyncRoot { get { return items; } }
    }

    public sealed class SqlServerStandInCommand : DbCommand
    {
        readonly SqlServerStandInParameterCollection parameters = new SqlServerStandInParameterCollection();
        SqlServerStandInConnection connection;
        SqlServerStandInTransaction transaction;

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        public new SqlServerStandInParameterCollection Parameters { get { return parameters; } }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlServerStandInConnection)value; }
        }

        /// <summary>A completed transaction reads as none, as SqlCommand does.</summary>
        protected override DbTransaction DbTransaction
        {
            get { return transaction != null && transaction.Completed ? null : transaction; }
            set { transaction = (SqlServerStandInTransaction)value; }
        }

        /// <summary>
        /// Cancel does nothing, unlike SqlCommand, which asks the server to stop the running
        /// command; Prepare likewise does nothing.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new SqlServerStandInParameter(); }

        Batch Run(string method)
        {
            if (connection == null) throw new InvalidOperationException(method + ": Connection property has not been initialized.");
            if (connection.State != ConnectionState.Open) throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is closed.");
            var tx = (SqlServerStandInTransaction)DbTransaction;
            if (connection.Tx != null && tx != connection.Tx)
                throw new InvalidOperationException(method + " requires the command to have a transaction when the connection assigned to the command is in a pending local transaction. The Transaction property of the command has not been initialized.");
            if (tx != null && connection.Tx == null)
                throw new InvalidOperationException("The transaction is either not associated with the current connection or has been completed.");
            if (CommandType == CommandType.StoredProcedure)
                throw new SqlServerStandInException("Could not find stored procedure '" + CommandText + "' (the SQL Server stand-in runs no stored procedures).");
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DbParameter p in parameters)
            {
                string n = p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName;
                values[n] = p.Value;
            }
            var batch = new Batch(connection, values, CommandTimeout);
            batch.Run(CommandText ?? "");
            return batch;
        }

        public override int ExecuteNonQuery() { return Run("ExecuteNonQuery").Affected; }

        public override object ExecuteScalar()
        {
            var b = Run("ExecuteScalar");
            var set = b.Sets.FirstOrDefault();
            if (set == null || set.Rows.Count == 0 || set.Names.Length == 0) return null;
            return Values.Typed(set.Rows[0][0], set.Decl[0]);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // Every result set is read in full before the reader is returned, unlike
            // SqlDataReader, which streams rows from the server.
            var b = Run("ExecuteReader");
            return new SqlServerStandInDataReader(b.Sets, b.Affected,
                (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
        }
    }
}
