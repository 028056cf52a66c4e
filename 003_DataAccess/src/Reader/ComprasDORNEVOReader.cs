using DataTransfer.DTO;
using DataTransfer.Requisicoes;
using Domain;
using System.Data.Linq.SqlClient;
using DataTransfer.Dropdowns;
using DataTransfer.InputModels;
using Infra;
using Constants;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using Dapper;
using DataAccess.Context;

namespace DataAccess.Reader {
    /// <summary>
    /// Reader for purchase records; query behaviour comes from BasicReader, not this class.
    /// </summary>
    public class ComprasDORNEVOReader : BasicReader {
        /// <summary>
        /// Empty constructor, so creating one needs no arguments or setup.
        /// </summary>
        public ComprasDORNEVOReader() { }

        /// <summary>
        /// Opens a connection to the origin database (the DORNEVO fleet system's) through the
        /// program's configured provider, with a connection string built from the origin's server,
        /// database, user and password. Throws with the provider's reason when it fails.
        /// </summary>
        public static DbConnection AbreConexao(ParametrosDeIntegracaoFrotasDTO.Origem origem)
        {
            if (origem == null || string.IsNullOrWhiteSpace(origem.Servidor) || string.IsNullOrWhiteSpace(origem.BancoDeDados))
                throw new Exception("Servidor e banco de dados de origem não informados!");
            DbProviderFactory fabrica = DbProviderFactories.GetFactory(ConfigurationManager.ConnectionStrings[AppDataContext.NomeDaConexao].ProviderName);
            DbConnectionStringBuilder construtor = fabrica.CreateConnectionStringBuilder() ?? new DbConnectionStringBuilder();
            construtor["Data Source"] = origem.Servidor;
            construtor["Initial Catalog"] = origem.BancoDeDados;
            construtor["User ID"] = origem.Usuario ?? "";
            construtor["Password"] = origem.Senha ?? "";
            DbConnection conexao = fabrica.CreateConnection();
            conexao.ConnectionString = construtor.ConnectionString;
            try
            {
                conexao.Open();
            }
            catch
            {
                conexao.Dispose();
                throw;
            }
            return conexao;
        }

        /// <summary>
        /// The purchases entered in the fleet system after the given moment (all of them when
        /// null), in their order of entry.
        /// </summary>
        public List<CompraDORNEVODTO> ListaCompras(ParametrosDeIntegracaoFrotasDTO.Origem origem, DateTime? desde)
        {
            using (DbConnection conexao = AbreConexao(origem))
            {
                return conexao.Query<CompraDORNEVODTO>(
                    "SELECT Id, Data, Documento, Fornecedor, Categoria, Valor FROM Compras " +
                    "WHERE @desde IS NULL OR DataDeInclusao > @desde ORDER BY DataDeInclusao, Id", new { desde }).ToList();
            }
        }
    }
}
