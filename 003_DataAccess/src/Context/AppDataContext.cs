using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace DataAccess.Context
{
    /// <summary>
    /// The LINQ to SQL context of one company database. The connection comes from the provider
    /// and connection string of the "SelleZa" entry of the config's connectionStrings; the
    /// database is chosen by setting Initial Catalog to the database name.
    /// </summary>
    public class AppDataContext : DataContext
    {
        /// <summary>Name of the connectionStrings entry used for every database.</summary>
        public const string NomeDaConexao = "SelleZa";

        private const string RecursoDoEsquema = "DataAccess.Context.Esquema.sql";

        private static readonly MappingSource mapeamento = new AttributeMappingSource();

        private static readonly object trava = new object();
        private static ContextParameters parameters;

        /// <summary>
        /// The installation's parameters (SelleZa.xml), read once per process.
        /// </summary>
        public static ContextParameters Parameters
        {
            get
            {
                lock (trava)
                {
                    return parameters ?? (parameters = new ContextParametersService().Read());
                }
            }
        }

        public AppDataContext(string databaseName)
            : base(criaConexao(databaseName), mapeamento)
        {
        }

        /// <summary>
        /// The user the changes of this unit of work are attributed to.
        /// </summary>
        public int IdUsuario { get; set; }

        /// <summary>
        /// The companies the user of this unit of work may access (PermissaoDeAcessoAEmpresa); with
        /// no user (scheduled jobs, IdUsuario 0), every company.
        /// </summary>
        public IQueryable<Entity.EmpresaEntity> Empresas
        {
            get
            {
                int idUsuario = IdUsuario;
                if (idUsuario == 0)
                    return GetTable<Entity.EmpresaEntity>();
                return GetTable<Entity.EmpresaEntity>()
                    .Where(empresa => GetTable<Entity.PermissaoDeAcessoAEmpresaEntity>()
                        .Any(permissao => permissao.IdUsuario == idUsuario && permissao.IdEmpresa == empresa.Id));
            }
        }

        private IdProvider idProvider;

        /// <summary>
        /// The keys of the tables whose Id the database does not generate, for this unit of work.
        /// </summary>
        public IdProvider IdProvider
        {
            get
            {
                return idProvider ?? (idProvider = new IdProvider(this));
            }
        }

        private static DbConnection criaConexao(string databaseName)
        {
            if (string.IsNullOrWhiteSpace(databaseName))
                throw new ArgumentException("Banco de dados não informado.", nameof(databaseName));
            if (!Parameters.DatabaseNames.Contains(databaseName, StringComparer.OrdinalIgnoreCase))
                throw new InvalidOperationException(string.Format("O banco de dados {0} não está configurado.", databaseName));

            ConnectionStringSettings configuracao = ConfigurationManager.ConnectionStrings[NomeDaConexao];
            if (configuracao == null)
                throw new ConfigurationErrorsException(string.Format("A conexão \"{0}\" não está configurada.", NomeDaConexao));

            DbProviderFactory fabrica = DbProviderFactories.GetFactory(configuracao.ProviderName);
            DbConnectionStringBuilder construtor = fabrica.CreateConnectionStringBuilder() ?? new DbConnectionStringBuilder();
            construtor.ConnectionString = configuracao.ConnectionString;
            construtor.Remove("Database");
            construtor["Initial Catalog"] = databaseName;

            DbConnection conexao = fabrica.CreateConnection();
            conexao.ConnectionString = construtor.ConnectionString;
            return conexao;
        }

        /// <summary>
        /// Brings every configured database up to the schema script shipped with this assembly.
        /// The script is split into batches at its GO lines; each batch creates one table or view
        /// (and the rows it needs) and runs only when that object is missing, or adds columns to a
        /// table (ALTER TABLE ... ADD) and runs only when the first of them is missing. All batches
        /// of one database run in one transaction. Throws on the first failure.
        /// </summary>
        public static void CheckSchemas()
        {
            List<string> lotes = lotesDoEsquema();
            foreach (string databaseName in Parameters.DatabaseNames)
            {
                using (DbConnection conexao = criaConexao(databaseName))
                {
                    conexao.Open();
                    using (DbTransaction transacao = conexao.BeginTransaction())
                    {
                        foreach (string lote in lotes)
                        {
                            string objeto = objetoCriado(lote);
                            if (objeto != null && existe(conexao, transacao, objeto))
                                continue;
                            string[] coluna = colunaAcrescentada(lote);
                            if (coluna != null && existeColuna(conexao, transacao, coluna[0], coluna[1]))
                                continue;
                            using (DbCommand comando = conexao.CreateCommand())
                            {
                                comando.Transaction = transacao;
                                comando.CommandText = lote;
                                comando.ExecuteNonQuery();
                            }
                        }
                        transacao.Commit();
                    }
                }
            }
        }

        private static List<string> lotesDoEsquema()
        {
            // Esquema.sql first, then the script of each area (Esquema.<Area>.sql) in name order.
            Assembly assembly = typeof(AppDataContext).Assembly;
            var texto = new StringBuilder();
            foreach (string nome in assembly.GetManifestResourceNames()
                                            .Where(n => n.StartsWith("DataAccess.Context.Esquema") && n.EndsWith(".sql"))
                                            .OrderBy(n => n == RecursoDoEsquema ? "" : n, StringComparer.Ordinal))
            {
                using (Stream recurso = assembly.GetManifestResourceStream(nome))
                using (var leitor = new StreamReader(recurso))
                {
                    texto.AppendLine(leitor.ReadToEnd()).AppendLine("GO");
                }
            }
            if (texto.Length == 0)
                throw new InvalidOperationException("Script do esquema não encontrado: " + RecursoDoEsquema);
            return Regex.Split(texto.ToString(), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                        .Where(l => !string.IsNullOrWhiteSpace(semComentarios(l)))
                        .ToList();
        }

        private static string semComentarios(string lote)
        {
            return Regex.Replace(lote, @"--[^\r\n]*", "");
        }

        private static string objetoCriado(string lote)
        {
            Match m = Regex.Match(semComentarios(lote), @"\bCREATE\s+(?:TABLE|VIEW)\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// Table and first column of a batch that adds columns to a table, or null.
        /// </summary>
        private static string[] colunaAcrescentada(string lote)
        {
            Match m = Regex.Match(semComentarios(lote), @"\bALTER\s+TABLE\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s+ADD\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
            return m.Success ? new[] { m.Groups[1].Value, m.Groups[2].Value } : null;
        }

        private static bool existeColuna(DbConnection conexao, DbTransaction transacao, string tabela, string coluna)
        {
            using (DbCommand comando = conexao.CreateCommand())
            {
                comando.Transaction = transacao;
                comando.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @p0 AND COLUMN_NAME = @p1";
                comando.AddParameter("@p0", tabela);
                comando.AddParameter("@p1", coluna);
                return Convert.ToInt32(comando.ExecuteScalar()) > 0;
            }
        }

        private static bool existe(DbConnection conexao, DbTransaction transacao, string objeto)
        {
            using (DbCommand comando = conexao.CreateCommand())
            {
                comando.Transaction = transacao;
                comando.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @p0";
                comando.AddParameter("@p0", objeto);
                return Convert.ToInt32(comando.ExecuteScalar()) > 0;
            }
        }
    }
}
