/*
 * Tests storage contracts, their quantity limits, sending storage costs to billing,
 * agricultural-year reclassification and profile permissions against the TESTE_COMUM database.
 * BancoComumFixture removes that database's files once, before the collection runs. The collection
 * runs without parallelism, so every test works on the same database. Each database step goes
 * through naUnidade as its own committed unit, so later steps see rows written by earlier ones.
 * Parameters are inserted through parametro, which clears the parameter cache so the next lookup
 * sees them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Graos;
using Xunit;

namespace Tests.Comum
{
    /// <summary>
    /// Recreates the database TESTE_COMUM once per run; the collection runs alone.
    /// </summary>
    public class BancoComumFixture
    {
        public BancoComumFixture()
        {
            // Any relative path used later resolves against the test output folder, where
            // BancosDeTeste is looked up.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // A missing folder is skipped. Only files whose names start with TESTE_COMUM are
            // deleted, so other test databases stay.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_COMUM*"))
                    File.Delete(arquivo);
            // Runs after the deletion, so the schemas are checked with no rows left from an
            // earlier run.
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// Without parallelism, the tests of this collection do not run at the same time against the
    /// shared database; the fixture is built once for the whole collection.
    /// </summary>
    [CollectionDefinition("Comum", DisableParallelization = true)]
    public class ComumCollection : ICollectionFixture<BancoComumFixture>
    {
    }

    /// <summary>
    /// Rules of the storage contracts and of sending their costs to the billing queue.
    /// </summary>
    [Collection("Comum")]
    public class ComumTests
    {
        /// <summary>
        /// Used both to open units without a session and to reach this database's parameter cache.
        /// </summary>
        private const string Banco = "TESTE_COMUM";

        /// <summary>
        /// Commits only when trabalho returns. An exception skips the commit, runs FinalizeWork and
        /// propagates to the caller's Assert.Throws.
        /// </summary>
        private static T naUnidade<T>(Func<Repositorio, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                WorkingUnit.StartTransaction();
                var resultado = trabalho(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// A location (of the given kind), an item in KG and an active contract of the customer
        /// on that location with 1000 kg of the item; returns (location, item, contract).
        /// </summary>
        private static (int IdLocal, int IdItem, int IdContrato) criaContrato(Repositorio r, string nomeDoLocal, string tipoLocal)
        {
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "KG", Nome = "QUILO", Multiplo = 1m, IsAtiva = true };
            r.Db.GetTable<UnidadeDeMedidaEntity>().InsertOnSubmit(unidade);
            var cliente = new ClienteFornecedorEntity { Nome = "DEPOSITANTE", Cnpj = "11222333000181", Ativo = true };
            r.Db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(cliente);
            var local = new LocalDeArmazenagemEntity { Nome = nomeDoLocal, Ativo = true, IdEmpresa = 1, TipoLocal = tipoLocal };
            r.Db.GetTable<LocalDeArmazenagemEntity>().InsertOnSubmit(local);
            // Submitted before the item and contract are built, because they need the unit's,
            // client's and location's Ids.
            r.SubmitChanges();
            var item = new ItemDeEstoqueEntity { Nome = "MILHO " + nomeDoLocal, Ativo = true, IdTipo = 1, IdUnidade = unidade.Id, IdGrupoDeEstoque = 1 };
            r.Db.GetTable<ItemDeEstoqueEntity>().InsertOnSubmit(item);
            var contrato = new ContratoDeArmazenagemEntity { Data = new DateTime(2026, 1, 5), IdEmpresa = 1, IdCliente = cliente.Id, IdLocalDeArmazenagem = local.Id, IdUnidadeDeNegocio = 1, Ativo = true };
            r.Db.GetTable<ContratoDeArmazenagemEntity>().InsertOnSubmit(contrato);
            r.SubmitChanges();
            // The product row needs the contract's Id, hence a third submit; its 1000 is the
            // quantity the limit test measures against.
            r.Db.GetTable<ProdutoDeContratoDeArmazenagemEntity>().InsertOnSubmit(new ProdutoDeContratoDeArmazenagemEntity { IdContrato = contrato.Id, IdItemDeEstoque = item.Id, QuantidadeContratada = 1000m });
            r.SubmitChanges();
            return (local.Id, item.Id, contrato.Id);
        }

        /// <summary>
        /// Always inserts a new row and never updates one, which is why the permission test checks
        /// for an existing row first.
        /// </summary>
        private static void parametro(Repositorio r, string nome, string valor)
        {
            r.Db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = nome, Valor = valor });
            r.SubmitChanges();
            // Parameters are read through the database's cache, built on first use.
            DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
        }

        [Fact]
        public void ContratoInvalidoListaTodosOsErros()
        {
            var (idLocal, idItem, idContrato) = naUnidade(r => criaContrato(r, "ARMAZEM A", null));
            var mensagem = naUnidade(r =>
            {
                // The contract is wrong in many ways at once: no date, a missing client, company 2
                // for a company-1 location, a location already under contract, the same item
                // twice, a negative rate, 101% breakage and no reception cost table.
                var contrato = new ContratoDeArmazenagemBO { IdEmpresa = 2, IdCliente = 999, IdLocalDeArmazenagem = idLocal, Repositorio = r };
                var produto = new ContratoDeArmazenagemBO.ProdutoBO { IdItemDeEstoque = idItem, TaxaDeArmazenagem = -1m, PercentagemDeQuebraTecnica = 101m };
                contrato.AdicionaProdutos(new[] { produto, new ContratoDeArmazenagemBO.ProdutoBO { IdItemDeEstoque = idItem } });
                // Valida throws one exception whose message gathers every error, rather than
                // stopping at the first; the loop below checks each fragment in that single
                // message.
                return Assert.Throws<Exception>(() => contrato.Valida()).Message;
            });
            foreach (var erro in new[] { "Data do contrato não informada!", "Cliente não encontrado!", "Unidade de negócio não informada!",
                                         "não pertence à empresa prestadora do serviço!", $"já está vinculado ao contrato {idContrato}!",
                                         $"Produto MILHO ARMAZEM A informado mais de uma vez!", "Taxa de armazenagem de MILHO ARMAZEM A inválida!",
                                         "Percentagem de quebra técnica de MILHO ARMAZEM A inválida!", "Tabela de custos de recepção de MILHO ARMAZEM A não informada!" })
                Assert.Contains(erro, mensagem);

            // The contract itself does not count as the location's other contract.
            Assert.Null(naUnidade(r => r.ContratosDeArmazenagem.ConsultaIdDoContratoDoLocal(idLocal, idContrato)));
            // The product saved by criaContrato reads back through the repository with its item.
            Assert.Equal(idItem, naUnidade(r => r.ContratosDeArmazenagem.Consulta(idContrato)).Produtos.Single().IdItemDeEstoque);
        }

        [Fact]
        public void EntradaQueUltrapassaOLimiteDoContratoERecusada()
        {
            var (idLocal, idItem, _) = naUnidade(r => criaContrato(r, "SILO B", "FORNECEDOR"));
            naUnidade(r =>
            {
                // A tolerance of 5 percent on the contracted 1000 kg gives a limit of 1000 + 50 =
                // 1050 kg.
                parametro(r, "TOLERANCIA_LIMITE_CONTRATOS_DE_ARMAZENAGEM", "5");
                // This stored entry brings the location's balance of the item to exactly 1050 kg.
                r.Db.GetTable<Domain.entity.MovimentoDeEstoque>().InsertOnSubmit(new Domain.entity.MovimentoDeEstoque { IdItem = idItem, IdLocal = idLocal, IdUsuario = 1, DataReferencia = DateTime.Today, DataEHora = DateTime.Now, Natureza = "ENTRADA", Quantidade = 1050m, Origem = "Romaneio" });
                r.SubmitChanges();
                return 0;
            });
            // Builds unsaved movements; only item, location, nature and quantity vary between the
            // checks.
            MovimentoDeEstoqueBO movimento(string natureza, decimal quantidade) =>
                new MovimentoDeEstoqueBO { IdItem = idItem, IdLocal = idLocal, Natureza = natureza, Quantidade = quantidade, Origem = "Romaneio" };

            // 1050 kg is the contracted 1000 plus 5%: the limit itself passes, and so does an exit.
            naUnidade(r => { r.ContratosDeArmazenagem.ValidaLimitesDeQuantidade(new[] { movimento("ENTRADA", 10m) }, null); return 0; });
            naUnidade(r => { r.ContratosDeArmazenagem.ValidaLimitesDeQuantidade(new[] { movimento("SAIDA", 10m) }, null); return 0; });

            naUnidade(r =>
            {
                // One more stored kilogram brings the balance to 1051 kg, above the 1050 limit, so
                // the next entry is refused.
                r.Db.GetTable<Domain.entity.MovimentoDeEstoque>().InsertOnSubmit(new Domain.entity.MovimentoDeEstoque { IdItem = idItem, IdLocal = idLocal, IdUsuario = 1, DataReferencia = DateTime.Today, DataEHora = DateTime.Now, Natureza = "ENTRADA", Quantidade = 1m, Origem = "Romaneio" });
                r.SubmitChanges();
                return 0;
            });
            // The error message names the item, the location and the unit's abbreviation.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.ContratosDeArmazenagem.ValidaLimitesDeQuantidade(new[] { movimento("ENTRADA", 10m) }, null); return 0; }));
            Assert.Contains("MILHO SILO B no local CLIENTE: SILO B", erro.Message);
            Assert.Contains(" KG", erro.Message);
            // An edit that lowers the entry does not grow the balance and is not checked.
            naUnidade(r => { r.ContratosDeArmazenagem.ValidaLimitesDeQuantidade(new[] { movimento("ENTRADA", 5m) }, new[] { movimento("ENTRADA", 10m) }); return 0; });
        }

        [Fact]
        public void EnvioParaFaturamentoExigeContasEContratoESoSaiDaFilaAntesDeFaturado()
        {
            var (idLocal, idItem, _) = naUnidade(r => criaContrato(r, "ARMAZEM C", null));
            var custo = new CustoDeArmazenagemBO { IdLocalDeArmazenagem = idLocal, IdItemDeEstoque = idItem, Ano = 2026, Mes = 3, NumeroDaQuinzena = 2, CustoArmazenagem = 120.50m };
            var semLocal = new CustoDeArmazenagemBO { IdLocalDeArmazenagem = 4321, IdItemDeEstoque = idItem, Ano = 2026, Mes = 3, NumeroDaQuinzena = 2, CustoRecepcao = 10m };
            naUnidade(r => { r.CustosDeArmazenagem.SalvaCustos(new[] { custo, semLocal }); r.SubmitChanges(); return 0; });

            // Before the account parameters exist, sending fails and names the missing parameter.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => new CustoDeArmazenagemService(r).EnviaParaFaturamento(new[] { custo.Id })));
            Assert.Contains("CONTA_CONTABIL_CLIENTES", erro.Message);

            naUnidade(r =>
            {
                // The two parameters hold 21 and 31, the reduced codes given to these new
                // accounts.
                r.Db.GetTable<ContaContabilEntity>().InsertAllOnSubmit(new[] { 21, 31 }.Select(codigo => new ContaContabilEntity { Nome = "C" + codigo, Classificacao = "9." + codigo, CodigoReduzido = codigo }));
                parametro(r, "CONTA_CONTABIL_CLIENTES", "21");
                parametro(r, "CONTA_CONTABIL_RECEITAS_CUSTOS_DE_ARMAZENAGEM", "31");
                return 0;
            });
            erro = Assert.Throws<Exception>(() => naUnidade(r => new CustoDeArmazenagemService(r).EnviaParaFaturamento(new[] { custo.Id, semLocal.Id })));
            Assert.Contains("local 4321: local sem contrato de armazenagem", erro.Message);

            var faturavel = naUnidade(r => new CustoDeArmazenagemService(r).EnviaParaFaturamento(new[] { custo.Id })).Single();
            // The billable carries the storage cost as its value and the last day of the
            // fortnight's month as its date. Its debit account is the one the clients' parameter
            // resolves to.
            Assert.Equal(120.50m, faturavel.Valor);
            Assert.Equal(new DateTime(2026, 3, 31), faturavel.Data);
            Assert.Equal("Faturamento autorizado", faturavel.Situacao);
            Assert.Equal(naUnidade(r => r.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CLIENTES").Id), faturavel.IdContaDebito);
            // The cost row keeps the link to its billable, which is what makes a second send
            // refused and what removal clears.
            Assert.Equal(faturavel.Id, naUnidade(r => r.CustosDeArmazenagem.ListaCustos(new[] { custo.Id }).Single().IdFaturavel));

            erro = Assert.Throws<Exception>(() => naUnidade(r => new CustoDeArmazenagemService(r).EnviaParaFaturamento(new[] { custo.Id })));
            Assert.Contains("Quinzenas já enviadas para faturamento", erro.Message);

            // A billable already billed does not leave the queue; an authorized one does.
            naUnidade(r => { var f = r.Faturaveis.Lista(new[] { faturavel.Id }).Single(); f.Situacao = "Faturado"; r.Faturaveis.Salva(f); r.SubmitChanges(); return 0; });
            // Removal is refused while the billable is in the "Faturado" situation.
            erro = Assert.Throws<Exception>(() => naUnidade(r => new CustoDeArmazenagemService(r).RemoveDaFilaDeFaturamento(new[] { custo.Id })));
            Assert.Contains("na situação \"Faturado\"", erro.Message);
            naUnidade(r => { var f = r.Faturaveis.Lista(new[] { faturavel.Id }).Single(); f.Situacao = "Faturamento autorizado"; r.Faturaveis.Salva(f); r.SubmitChanges(); return 0; });
            // Removal returns the ids of the billables it deleted. The checks below show the row
            // gone and the cost's link cleared.
            Assert.Equal(new[] { faturavel.Id }, naUnidade(r => new CustoDeArmazenagemService(r).RemoveDaFilaDeFaturamento(new[] { custo.Id })));
            Assert.Empty(naUnidade(r => r.Faturaveis.Lista(new[] { faturavel.Id })));
            Assert.Null(naUnidade(r => r.CustosDeArmazenagem.ListaCustos(new[] { custo.Id }).Single().IdFaturavel));
        }

        /// <summary>
        /// Builds the service with a concrete reclassification repository. An empty params array
        /// becomes an empty list, which the service rejects as no entry selected.
        /// </summary>
        private static ResultadoDaReclassificacaoDeAnoAgricolaDTO reclassifica(Repositorio r, int idAno, params int[] idsLancamentos) =>
            new ReclassificacaoDeAnoAgricolaService(r) { ReclassificacaoRepository = new ReclassificacaoDeAnoAgricolaRepository() }
                .Executa(new ReclassificacaoDeAnoAgricolaDTO { IdAnoAgricolaDestino = idAno, IdsLancamentos = idsLancamentos.ToList() });

        [Fact]
        public void ReclassificacaoDeAnoAgricolaMoveOAdiantamentoComOLancamentoEBloqueiaOrigemNaoSuportada()
        {
            // Without the enabling parameter, the call is refused whatever the ids.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => reclassifica(r, 1, 1)));
            Assert.Contains("Reclassificação de ano agrícola não habilitada!", erro.Message);

            var (anoOrigem, anoDestino, idAdiantamento, idLancamento, idBloqueado) = naUnidade(r =>
            {
                parametro(r, "PERMITIR_RECLASSIFICACAO_DE_ANO_AGRICOLA", "S");
                // The years used are far from any other test's data; the 7 is passed as it stands.
                var anos = new[] { 2050, 2052 }.Select(a => AnoAgricolaBO.CriaPara(new DateTime(a, 3, 1), 7)).ToList();
                anos.ForEach(r.AnosAgricolas.SalvaAno);
                var contas = new[] { 41, 42 }.Select(codigo => new ContaContabilEntity { Nome = "C" + codigo, Classificacao = "4." + codigo, CodigoReduzido = codigo }).ToList();
                r.Db.GetTable<ContaContabilEntity>().InsertAllOnSubmit(contas);
                r.SubmitChanges();
                // The advance belongs to the origin year. The first entry points at it through
                // origin "Adiantamento"; the second uses origin "Romaneio", which the service
                // blocks.
                var adiantamento = new Domain.entity.Adiantamento { IdAnoAgricola = anos[0].Id };
                r.Db.GetTable<Domain.entity.Adiantamento>().InsertOnSubmit(adiantamento);
                r.SubmitChanges();
                // Each entry is balanced, with 10 debited to one account and 10 credited to the
                // other, and is committed before its Id is returned.
                LancamentoContabilBO lancamento(string origem, int idOrigem)
                {
                    var l = new LancamentoContabilBO { Repositorio = r, DataReferencia = new DateTime(2050, 3, 1), IdEmpresa = 1, IdAnoAgricola = anos[0].Id, Historico = "H", Origem = origem, IdOrigem = idOrigem, Valor = 10m };
                    l.AdicionaPartida(new LancamentoContabilBO.Partida { IdContaContabil = contas[0].Id, ValorDebito = 10m });
                    l.AdicionaPartida(new LancamentoContabilBO.Partida { IdContaContabil = contas[1].Id, ValorCredito = 10m });
                    r.LancamentosContabeis.Salva(l);
                    r.SubmitChanges();
                    return l;
                }
                return (anos[0].Id, anos[1].Id, adiantamento.Id, lancamento("Adiantamento", adiantamento.Id).Id, lancamento("Romaneio", 1).Id);
            });

            erro = Assert.Throws<Exception>(() => naUnidade(r => reclassifica(r, anoDestino)));
            Assert.Contains("Nenhum lançamento selecionado!", erro.Message);
            erro = Assert.Throws<Exception>(() => naUnidade(r => reclassifica(r, 9999, idLancamento)));
            Assert.Contains("Ano agrícola de destino não encontrado!", erro.Message);

            // One blocked entry keeps the whole selection from being written.
            var resultado = naUnidade(r => reclassifica(r, anoDestino, idLancamento, idBloqueado));
            // Only the blocked entry is listed, with its reason; IsGravado false shows nothing was
            // written.
            Assert.False(resultado.IsGravado);
            Assert.Equal(idBloqueado, resultado.Bloqueados.Single().IdLancamento);
            Assert.StartsWith("Origem não suportada", resultado.Bloqueados.Single().MotivoDoBloqueio);

            // Alone, the supported entry is written. Its advance moves to the destination year
            // with it, while the blocked entry stays in the origin year.
            resultado = naUnidade(r => reclassifica(r, anoDestino, idLancamento));
            Assert.True(resultado.IsGravado);
            Assert.Equal(anoDestino, naUnidade(r => r.Db.GetTable<Domain.entity.Adiantamento>().Cast<Domain.entity.Adiantamento>().Where(a => a.Id == idAdiantamento).Single().IdAnoAgricola));
            Assert.Equal(anoDestino, naUnidade(r => r.Db.GetTable<LancamentoContabilEntity>().Cast<LancamentoContabilEntity>().Where(l => l.Id == idLancamento).Single().IdAnoAgricola));
            Assert.Equal(anoOrigem, naUnidade(r => r.Db.GetTable<LancamentoContabilEntity>().Cast<LancamentoContabilEntity>().Where(l => l.Id == idBloqueado).Single().IdAnoAgricola));

            // The repository refuses a document it does not know and one whose rows are missing.
            erro = Assert.Throws<Exception>(() => naUnidade(r => new ReclassificacaoDeAnoAgricolaRepository().ListaDocumentosInexistentes("Pedido", new[] { 1 })));
            Assert.Contains("Documento não suportado: Pedido!", erro.Message);
            // One missing id among the ids makes the whole change fail.
            erro = Assert.Throws<Exception>(() => naUnidade(r => { new ReclassificacaoDeAnoAgricolaRepository().AlteraAnoAgricola("Adiantamento", new[] { idAdiantamento, 987654 }, anoOrigem); return 0; }));
            Assert.Contains("não foram encontrados!", erro.Message);
        }

        [Fact]
        public void ReclassificacaoExigeAPermissaoDoPerfilDoUsuarioDaSessao()
        {
            // The session is for user 1 with profile 1, so the permission checks below read that
            // profile.
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            var sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" });
            // Like naUnidade, but bound to the session, because the reclassification's permission
            // check needs a session user.
            T naSessao<T>(Func<Repositorio, T> trabalho)
            {
                try
                {
                    WorkingUnit.Init(sessao.SessionId);
                    WorkingUnit.StartTransaction();
                    var resultado = trabalho(new Repositorio());
                    WorkingUnit.CommitTransaction();
                    return resultado;
                }
                finally
                {
                    WorkingUnit.FinalizeWork();
                }
            }
            naUnidade(r =>
            {
                // The parameter may already exist from another test on the shared database;
                // inserting only when absent keeps a single row.
                if (r.ParametrosDeSistema.ConsultaParametro("PERMITIR_RECLASSIFICACAO_DE_ANO_AGRICOLA") == null)
                    parametro(r, "PERMITIR_RECLASSIFICACAO_DE_ANO_AGRICOLA", "S");
                return 0;
            });

            // The administrator of a fresh database has the certificate permissions only.
            var erro = Assert.Throws<Exception>(() => naSessao(r => reclassifica(r, 1)));
            Assert.Contains("Sem permissão para reclassificar o ano agrícola!", erro.Message);

            naSessao(r =>
            {
                // Granting element 1356 to profile 1 lets the permission check pass, so the next
                // call fails at the empty-selection rule instead.
                r.Db.GetTable<PermissaoPorFuncionalidadeEntity>().InsertOnSubmit(new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = 1356 });
                r.SubmitChanges();
                return 0;
            });
            erro = Assert.Throws<Exception>(() => naSessao(r => reclassifica(r, 1)));
            Assert.Contains("Nenhum lançamento selecionado!", erro.Message);
            Assert.Equal("ADMINISTRADOR", naSessao(r => { var usuario = r.Usuarios.ConsultaUsuarioDaSessao(); usuario.Repositorio = r; return usuario.Perfil.Nome; }));

            // Once the profile is in the pool, the pool answers even after the row is gone.
            naSessao(r =>
            {
                // CriaPool loads profile 1's permissions into this repository. After the row is
                // deleted, this repository still finds 1356 and a new Repositorio does not.
                r.PermissoesPorFuncionalidade.CriaPool(1);
                var tabela = r.Db.GetTable<PermissaoPorFuncionalidadeEntity>();
                tabela.DeleteAllOnSubmit(tabela.Where(p => p.IdElementoDeInterface == 1356).ToList());
                r.SubmitChanges();
                Assert.NotNull(r.PermissoesPorFuncionalidade.ConsultaPermissao(1, 1356));
                Assert.Null(new Repositorio().PermissoesPorFuncionalidade.ConsultaPermissao(1, 1356));
                // ListaPermissoes answers only the requested ids that the profile holds, so 9999
                // drops out. The result is sorted because its order is not relied on.
                Assert.Equal(new[] { 1352, 1353 }, r.PermissoesPorFuncionalidade.ListaPermissoes(1, new List<int> { 1352, 1353, 9999 }).Select(p => p.IdElementoDeInterface).OrderBy(i => i));
                return 0;
            });
        }
    }
}
