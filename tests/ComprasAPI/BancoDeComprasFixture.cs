/*
 * Builds a fresh purchasing database once for the API service tests and publishes the ids that the
 * tests need. Every row is written in one working unit, in batches, because each batch needs ids
 * generated by the one before it. A session for the administrator is then opened on the new
 * database. The tests call the service with that session.
 */
using System;
using System.IO;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.entity;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// A fresh TESTE_COMPRAS_API database with two companies (the administrator may access the
    /// first), a supplier, a stock item, a storage location and a purchase order of two items, and
    /// the administrator's session.
    /// </summary>
    public class BancoDeComprasFixture
    {
        /// <summary>
        /// Prefix of the database files deleted on startup, and the database every unit and the
        /// session open.
        /// </summary>
        public const string Banco = "TESTE_COMPRAS_API";
        /// <summary>
        /// Session id that every service call in the tests passes.
        /// </summary>
        public readonly string Sessao;
        /// <summary>
        /// Generated ids read back after the inserts, so the tests do not depend on key values.
        /// </summary>
        public readonly int Fornecedor, Adubo, Ordem, ItemDaOrdem, OutroItemDaOrdem, Empresa, OutraEmpresa, Deposito;

        public BancoDeComprasFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            // Recreates the schema from the deleted files before any insert.
            AppDataContext.CheckSchemas();
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                var db = WorkingUnit.GetDb();
                // Inserts each entity into the table for its own runtime type and submits, which
                // fills in the generated ids used by the next batch.
                Action<BasicEntity[]> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                };
                var empresa = new EmpresaEntity { Nome = "FAZENDA SÃO JOÃO", CnpjCpf = "99888777000166", Ativa = true };
                var outraEmpresa = new EmpresaEntity { Nome = "FAZENDA VIZINHA", CnpjCpf = "55444333000122", Ativa = true };
                var fornecedor = new ClienteFornecedorEntity { Nome = "AGROPECUÁRIA BOA SAFRA", NomeFantasia = "BOA SAFRA", Cnpj = "11222333000144", IsFornecedor = true, Ativo = true };
                var adubo = new ItemDeEstoqueEntity { Nome = "ADUBO NPK", Ativo = true, IdTipo = 1, IdUnidade = 1 };
                // Companies, supplier and stock item first, because the storage locations and the
                // order refer to their ids.
                grava(new BasicEntity[] { empresa, outraEmpresa, fornecedor, adubo });
                var deposito = new LocalDeArmazenagemEntity { Nome = "DEPÓSITO DE INSUMOS", Ativo = true, IdEmpresa = empresa.Id };
                // The second location gives the company more than one, and the permission lets
                // user 1 access only the first company.
                grava(new BasicEntity[] { deposito, new LocalDeArmazenagemEntity { Nome = "GALPÃO", Ativo = true, IdEmpresa = empresa.Id },
                                          new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = empresa.Id } });
                Empresa = empresa.Id; OutraEmpresa = outraEmpresa.Id; Deposito = deposito.Id;
                var ordem = new OrdemDeCompraEntity { IdEmpresa = 1, IdFornecedor = fornecedor.Id, Data = new DateTime(2025, 5, 2), Situacao = 1, IdMoeda = 1 };
                grava(new BasicEntity[] { ordem });
                var item = new ItemDeOrdemDeCompraEntity { IdOrdem = ordem.Id, IdItem = adubo.Id, IdUnidadeDeMedida = 7, Quantidade = 100, ValorUnitario = 150 };
                var outro = new ItemDeOrdemDeCompraEntity { IdOrdem = ordem.Id, Descricao = "FRETE DO ADUBO", Quantidade = 1, ValorUnitario = 800 };
                // Both items need the order's id. The second item has a description and no stock
                // item.
                grava(new BasicEntity[] { item, outro });
                Fornecedor = fornecedor.Id; Adubo = adubo.Id; Ordem = ordem.Id; ItemDaOrdem = item.Id; OutroItemDaOrdem = outro.Id;
            }
            finally
            {
                // Closes the unit even when an insert fails, before the session is created outside
                // it.
                WorkingUnit.FinalizeWork();
            }

            // The administrator the schema seeds in a fresh database.
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            // Creates the session for user 1 on this database. The tests depend on that user's
            // access to the first company.
            Sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }
    }
}
