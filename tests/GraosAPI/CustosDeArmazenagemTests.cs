/*
 * Builds one shared grain database and checks the readers, repositories and domain objects behind
 * the storage cost jobs against known figures. The fixture deletes any earlier database files and
 * rebuilds the data in dependency order, because each insert batch must be submitted before its
 * generated ids can be used by the next batch. Read-only tests open a unit of work without a
 * session through NoBanco. The two tests that write open a session-bound unit with a transaction
 * and roll it back in finally, so the fixture's balances stay the same for every other test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.entity;
using Domain.Graos;
using Infra.Type;
using Xunit;

namespace Tests.GraosAPI
{
    /// <summary>
    /// A fresh database with two storage locations, one grain item, five fortnights of calculated
    /// storage costs and two stock movements. These tests
    /// call the pieces GraosAPIService's storage cost jobs read through.
    /// </summary>
    public class BancoDeGraosFixture
    {
        public const string Banco = "TESTE_GRAOS_API";
        public readonly string Sessao;
        public readonly int Silo, Armazem, Soja, Ano, Receitas, Estoques;

        public BancoDeGraosFixture()
        {
            // Relative paths used while opening the database then resolve against the test output
            // folder rather than the runner's working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Deleting every file that starts with the database name makes the next initialisation
            // start from an empty database, so the ids and balances asserted below are the only
            // data present.
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            // Schemas are checked before the first unit of work is opened on the database.
            AppDataContext.CheckSchemas();
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                var db = WorkingUnit.GetDb();
                // Each entity goes into the table of its runtime type, and the batch is submitted
                // at once, which is what fills in the Id of each inserted row.
                Action<BasicEntity[]> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                };
                var silo = new LocalDeArmazenagemEntity { Nome = "SILO 1", Ativo = true, IdEmpresa = 1 };
                var armazem = new LocalDeArmazenagemEntity { Nome = "ARMAZÉM GERAL", Ativo = true, IdEmpresa = 1 };
                var ano = new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) };
                var estoques = new ContaContabilEntity { Nome = "ESTOQUE DE GRÃOS", CodigoReduzido = 1101, Grau = 5 };
                var receitas = new ContaContabilEntity { Nome = "RECEITAS DE ARMAZENAGEM", CodigoReduzido = 3101, Grau = 5 };
                // The parameter value 3101 is the reduced code of the receitas account, so revenue
                // postings from retention transfers land on that account.
                grava(new BasicEntity[] { silo, armazem, ano, estoques, receitas,
                    new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_RECEITAS_CUSTOS_DE_ARMAZENAGEM", Valor = "3101" } });
                // Written past the repository, so the cached parameters are dropped as the services do.
                DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
                // Needs estoques.Id, so it can only be built after the first batch has been
                // submitted.
                var grupo = new GrupoDeEstoqueEntity { Nome = "GRÃOS", IdContaContabil = estoques.Id };
                grava(new BasicEntity[] { grupo, new ContratoDeArmazenagemEntity { Data = new DateTime(2025, 1, 10), IdEmpresa = 1, IdLocalDeArmazenagem = silo.Id,
                                                                                     Ativo = true, IdAnoAgricola = ano.Id, Safra = "VERÃO" } });
                // The ids are copied to readonly fields so test classes can build filters and
                // compare postings without querying the database.
                Ano = ano.Id; Receitas = receitas.Id; Estoques = estoques.Id;
                // Needs grupo.Id from the second batch.
                var soja = new ItemDeEstoqueEntity { Nome = "SOJA EM GRÃOS", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                grava(new BasicEntity[] { soja });
                Silo = silo.Id; Armazem = armazem.Id; Soja = soja.Id;
                // Derived figures for a stock of 20000: technical loss 20000/100 = 200 (integer
                // division), reception retention 20000/200 = 100, storage cost 20000/1000m = 20.
                Func<int, int, int, int, int, CustoDeArmazenagemEntity> custo = (local, ano, mes, quinzena, estoque) => new CustoDeArmazenagemEntity
                {
                    IdLocalDeArmazenagem = local, IdItemDeEstoque = soja.Id, Ano = ano, Mes = mes, NumeroDaQuinzena = quinzena,
                    Estoque = estoque, BaseDeCalculo = estoque, QuebraTecnica = estoque / 100, RetencaoRecepcao = estoque / 200, CustoArmazenagem = estoque / 1000m
                };
                // Every movement is dated 5 March 2025, inside the first fortnight of March.
                Func<string, decimal, decimal, int, MovimentoDeEstoque> movimento = (natureza, quantidade, valor, local) => new MovimentoDeEstoque
                {
                    IdItem = soja.Id, IdLocal = local, IdUsuario = 1, DataReferencia = new DateTime(2025, 3, 5), DataEHora = DateTime.Now,
                    Natureza = natureza, Quantidade = quantidade, Valor = valor, Origem = "Ajuste", IdUnidadeDeMedida = 1, Multiplo = 1,
                    NumeroDeVolumes = quantidade, IdUnidadeDeVolume = 1
                };
                // Silo balance is 30000 − 10000 = 20000 kg worth 45000 − 15000 = 30000, so average
                // cost 1.5; the armazém holds 10000 kg worth 12000, average 1.2.
                grava(new BasicEntity[] {
                    custo(silo.Id, 2025, 2, 2, 10000), custo(silo.Id, 2025, 3, 1, 20000), custo(silo.Id, 2025, 3, 2, 30000),
                    custo(silo.Id, 2025, 4, 1, 40000), custo(armazem.Id, 2025, 3, 1, 5000),
                    movimento("ENTRADA", 30000m, 45000m, silo.Id), movimento("SAIDA", 10000m, 15000m, silo.Id),
                    movimento("ENTRADA", 10000m, 12000m, armazem.Id) });
            }
            finally
            {
                // Runs even when seeding throws, so the unit of work is never left open.
                WorkingUnit.FinalizeWork();
            }

            // The administrator the schema seeds in a fresh database.
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            // The session is created only after the seeding unit has finished; the tests that need
            // a session-bound unit of work use this id.
            Sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }
    }

    public class CustosDeArmazenagemTests : IClassFixture<BancoDeGraosFixture>
    {
        /// <summary>
        /// One fixture instance is shared by every test in this class.
        /// </summary>
        private readonly BancoDeGraosFixture banco;

        public CustosDeArmazenagemTests(BancoDeGraosFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Opens a unit of work without a session, runs the query and always finalizes it, even
        /// when the query or an assertion inside it throws.
        /// </summary>
        private T NoBanco<T>(Func<T> consulta)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeGraosFixture.Banco);
                return consulta();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void lista_os_custos_das_quinzenas_do_filtro_com_os_nomes()
        {
            // Filtering by soy, the silo and fortnights 3/1 to 3/2 selects exactly two of the five
            // seeded costs.
            var custos = NoBanco(() => new CustoDeArmazenagemReader().ListaCustos(new FiltroDeCustosDeArmazenagemDTO
            {
                IdItemDeEstoque = banco.Soja,
                IdsLocaisDeArmazenagem = new List<int> { banco.Silo },
                QuinzenaInicial = new Quinzena(2025, 3, 1),
                QuinzenaFinal = new Quinzena(2025, 3, 2)
            }));
            // Rows come back in fortnight order, and the location and item names are filled in by
            // the reader.
            Assert.Equal(new[] { 20000, 30000 }, custos.Select(c => c.Estoque).ToArray());
            Assert.All(custos, c => Assert.Equal("SILO 1", c.NomeDoLocalDeArmazenagem));
            Assert.All(custos, c => Assert.Equal("SOJA EM GRÃOS", c.NomeDoItemDeEstoque));
            // 20000 / 100 = 200, as computed when the cost row was seeded.
            Assert.Equal(200, custos[0].QuebraTecnica);
        }

        [Fact]
        public void filtro_sem_locais_nem_quinzenas_lista_todos_os_locais_por_nome()
        {
            // An empty filter applies no location, item or fortnight limits, so all five seeded
            // costs are returned.
            var custos = NoBanco(() => new CustoDeArmazenagemReader().ListaCustos(new FiltroDeCustosDeArmazenagemDTO()));
            Assert.Equal(5, custos.Count);
            // Ordering by location name puts "ARMAZÉM GERAL" before "SILO 1".
            Assert.Equal("ARMAZÉM GERAL", custos[0].NomeDoLocalDeArmazenagem);
            // The four silo rows follow, in fortnight order from 2/2 to 4/1.
            Assert.Equal(new[] { 10000, 20000, 30000, 40000 }, custos.Skip(1).Select(c => c.Estoque).ToArray());
        }

        [Fact]
        public void saldo_atual_para_a_quebra_tecnica_com_custo_medio()
        {
            // Balance from the seeded silo movements: entries 30000 kg and 45000, exit 10000 kg
            // and 15000.
            var saldo = NoBanco(() => new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(banco.Silo, banco.Soja));
            Assert.Equal(20000m, saldo.Quantidade);
            Assert.Equal(30000m, saldo.Valor);
            // 30000 / 20000 = 1.5.
            Assert.Equal(1.5m, saldo.CustoMedio);
            // A location with no movements gives null instead of an empty balance.
            Assert.Null(NoBanco(() => new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(999, banco.Soja)));
        }
    
        [Fact]
        public void quebra_tecnica_sai_do_local_no_fim_da_quinzena_pelo_custo_medio()
        {
            try
            {
                // A session-bound unit with a transaction lets the test save real movements and
                // then undo them in finally.
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The reader gives the id of the silo's 3/1 cost; Single fails if the filter
                // matched anything else.
                var id = new CustoDeArmazenagemReader().ListaCustos(new FiltroDeCustosDeArmazenagemDTO
                {
                    IdsLocaisDeArmazenagem = new List<int> { banco.Silo },
                    QuinzenaInicial = new Quinzena(2025, 3, 1),
                    QuinzenaFinal = new Quinzena(2025, 3, 1)
                }).Single().Id;
                // The same cost is reloaded as a domain object through the repository and then
                // passed to Associa before it generates movements.
                var custo = repositorio.CustosDeArmazenagem.ListaCustos(new List<int> { id }).Single();
                repositorio.Associa(new[] { custo });
                var saldo = new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(custo.IdLocalDeArmazenagem, custo.IdItemDeEstoque);
                // A loss of 200 kg at the average cost of 1.5 gives 300, dated 15 March, the last
                // day of the first fortnight.
                var movimento = custo.GeraQuebraTecnica(saldo);
                Assert.Equal(("SAIDA", 200m, 300m, new DateTime(2025, 3, 15), CustoDeArmazenagemBO.OrigemDaQuebraTecnica, id),
                             (movimento.Natureza, movimento.Quantidade, movimento.Valor, movimento.DataReferencia, movimento.Origem, movimento.IdOrigem));
                repositorio.MovimentosDeEstoque.SalvaMovimentos(new List<Domain.Estoques.MovimentoDeEstoqueBO> { movimento });
                repositorio.SubmitChanges();
                // Validation runs on the saved movement after submission, while the transaction is
                // still open.
                repositorio.SaldosDeEstoque.Valida(new[] { movimento });
                // 20000 − 200 = 19800 inside the transaction.
                Assert.Equal(19800m, new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(banco.Silo, banco.Soja).Quantidade);
            }
            finally
            {
                // Rollback comes before FinalizeWork so the saved movement never reaches other
                // tests.
                WorkingUnit.RollbackTransaction();
                WorkingUnit.FinalizeWork();
            }
            // Read in a new unit after the rollback: the balance is back to 20000.
            Assert.Equal(20000m, NoBanco(() => new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(banco.Silo, banco.Soja)).Quantidade);
        }

        [Fact]
        public void quinzena_sem_quebra_tecnica_nao_gera_movimento()
        {
            // The cost has no technical loss, so generation throws before the null balance is ever
            // used.
            var erro = Assert.Throws<Exception>(() => new CustoDeArmazenagemBO { Ano = 2025, Mes = 3, NumeroDaQuinzena = 2 }.GeraQuebraTecnica(null));
            Assert.Equal("Sem quebra técnica na 2ª quinzena de 03/2025!", erro.Message);
        }
    
        [Fact]
        public void transferencia_de_retencao_sai_da_origem_entra_no_local_do_custo_e_contabiliza_a_receita()
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // This overload lists costs by location and item; the March first-fortnight row
                // has retention 20000/200 = 100.
                var custo = repositorio.CustosDeArmazenagem.ListaCustos(banco.Silo, banco.Soja).Single(c => c.Mes == 3 && c.NumeroDaQuinzena == 1);
                repositorio.Associa(new[] { custo });
                // The origin is the armazém, which is a different location from the silo the cost
                // belongs to.
                var dto = new TransferenciaDeRetencaoDTO { IdsCustos = { custo.Id }, LocalDeOrigem = new AjusteDeEstoqueDTO.LocalDTO { Id = banco.Armazem } };
                // The balance of the origin location supplies the average cost for both movements.
                var saldo = repositorio.SaldosDeEstoque.ConsultaSaldoAtual(dto.LocalDeOrigem.Id, custo.IdItemDeEstoque);
                // Gives an exit from the origin and an entry into the cost's location, in that
                // order.
                var movimentos = custo.GeraTransferenciaDeRetencao(saldo, dto);
                Assert.Equal(new[] { ("SAIDA", banco.Armazem, CustoDeArmazenagemBO.OrigemDaSaidaDeRetencao), ("ENTRADA", banco.Silo, CustoDeArmazenagemBO.OrigemDaEntradaDeRetencao) },
                             movimentos.Select(m => (m.Natureza, m.IdLocal, m.Origem)).ToArray());
                // 100 kg at the armazém's average cost of 1.2 gives 120 for both movements.
                Assert.All(movimentos, m => Assert.Equal((100m, 120m, custo.Id), (m.Quantidade, m.Valor, m.IdOrigem)));
                repositorio.MovimentosDeEstoque.SalvaMovimentos(movimentos);
                repositorio.SubmitChanges();
                repositorio.SaldosDeEstoque.Valida(movimentos);
                // The posting is built from the entry movement: stock debited, storage revenue
                // credited for the same 120.
                var lancamento = custo.ContabilizaTransferenciaDeRetencao(movimentos.Single(m => m.IsEntrada), dto);
                lancamento.Valida();
                Assert.Equal((banco.Ano, CustoDeArmazenagemBO.OrigemDaEntradaDeRetencao, custo.Id), (lancamento.IdAnoAgricola, lancamento.Origem, lancamento.IdOrigem));
                Assert.Equal(banco.Estoques, lancamento.Debitos.Single().IdContaContabil);
                Assert.Equal((banco.Receitas, 120m), (lancamento.Creditos.Single().IdContaContabil, lancamento.Creditos.Single().ValorCredito.Value));
                repositorio.LancamentosContabeis.Salva(new List<Domain.ContabilidadeGerencial.LancamentoContabilBO> { lancamento });
                repositorio.SubmitChanges();
                // 10000 − 100 = 9900 at the origin and 20000 + 100 = 20100 at the silo, both still
                // inside the transaction.
                Assert.Equal(9900m, repositorio.SaldosDeEstoque.ConsultaSaldoAtual(banco.Armazem, banco.Soja).Quantidade);
                Assert.Equal(20100m, repositorio.SaldosDeEstoque.ConsultaSaldoAtual(banco.Silo, banco.Soja).Quantidade);
                // Using the cost's own location as the origin is rejected even though no cost ids
                // are given in the DTO.
                var mesmoLocal = Assert.Throws<Exception>(() => custo.GeraTransferenciaDeRetencao(saldo, new TransferenciaDeRetencaoDTO { LocalDeOrigem = new AjusteDeEstoqueDTO.LocalDTO { Id = banco.Silo } }));
                Assert.Equal("O local de origem da transferência de retenção é o local do custo de armazenagem!", mesmoLocal.Message);
            }
            finally
            {
                // Rollback removes the movements and the posting, so the fixture's balances stay
                // unchanged for other tests.
                WorkingUnit.RollbackTransaction();
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
