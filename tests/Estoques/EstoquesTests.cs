/*
 * Integration tests for stock movements, run against the TESTE_ESTOQUES database that the fixture
 * deletes and CheckSchemas recreates. Each test opens a working unit through naUnidade. It
 * registers its own unit of measure, group, location and item through cadastra, so tests don't
 * collide on shared rows, and posts adjustments built by ajuste. Balances, lot checks, the FIFO
 * report and supplier equivalences are then read back through the repository and readers.
 * naUnidade starts no transaction here, so each test's data stays in the database for the rest of
 * the run.
 */
using System;
using System.IO;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Estoques;
using Xunit;

namespace Tests.Estoques
{
    /// <summary>
    /// Recreates the database TESTE_ESTOQUES once per run; the collection runs alone, so no other
    /// fixture empties the databases' folder under it.
    /// </summary>
    public class BancoDeEstoquesFixture
    {
        public BancoDeEstoquesFixture()
        {
            // Makes relative paths resolve against the folder of the test binaries, the same base
            // the BancosDeTeste path below uses.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Only this database's files are removed; on a first run the folder may be absent, and
            // then nothing is deleted.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_ESTOQUES*"))
                    File.Delete(arquivo);
            // Runs after the deletion so the database is created again with its schema.
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// Tests in this collection run one at a time and share one fixture instance, built before the
    /// first of them.
    /// </summary>
    [CollectionDefinition("Estoques", DisableParallelization = true)]
    public class EstoquesCollection : ICollectionFixture<BancoDeEstoquesFixture>
    {
    }

    [Collection("Estoques")]
    public class EstoquesTests
    {
        /// <summary>
        /// Database the sessions are opened on; it has to match the file prefix the fixture
        /// deletes.
        /// </summary>
        private const string Banco = "TESTE_ESTOQUES";

        /// <summary>
        /// Runs the work in a unit opened for the administrator's session, so movements are
        /// attributed to a user.
        /// </summary>
        private static void naUnidade(Action<Repositorio> trabalho)
        {
            // Built in memory with Id 1; the movement test checks that saved movements carry this
            // Id as IdUsuario.
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            var sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" });
            try
            {
                // Binds the working unit to the session's database; FinalizeWork in the finally
                // block closes it even when an assertion inside the work fails.
                WorkingUnit.Init(sessao.SessionId);
                trabalho(new Repositorio());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates a fresh unit, group, location and active item, so each test's balances start at
        /// zero, and returns the location and item ids for the movements.
        /// </summary>
        private static (int IdLocal, int IdItem) cadastra(Repositorio repositorio, string nome)
        {
            var db = WorkingUnit.GetDb();
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "KG", Multiplo = 1, IsAtiva = true };
            var grupo = new GrupoDeEstoqueEntity { Nome = "INSUMOS", IdContaContabil = 1 };
            var local = new LocalDeArmazenagemEntity { Nome = "DEPÓSITO " + nome, Ativo = true, IdEmpresa = 1 };
            db.GetTable<UnidadeDeMedidaEntity>().InsertOnSubmit(unidade);
            db.GetTable<GrupoDeEstoqueEntity>().InsertOnSubmit(grupo);
            db.GetTable<LocalDeArmazenagemEntity>().InsertOnSubmit(local);
            // Submitted before the item is built because the item needs the generated Ids of the
            // unit and group.
            db.SubmitChanges();
            var item = new ItemDeEstoqueBO { Nome = nome, Ativo = true, IdTipo = 1, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id };
            repositorio.ItensDeEstoque.Salva(item);
            repositorio.SubmitChanges();
            // item.Id is read after repositorio.SubmitChanges, once the insert has set it.
            return (local.Id, item.Id);
        }

        /// <summary>
        /// Builds an adjustment through Atualiza with item unit 1 and a fixed reference day.
        /// CustoMedio is valor divided by quantidade, or 0 for a zero quantity so no division by
        /// zero happens. A lot id is passed as LoteDTO, and Atualiza throws when the lot belongs to
        /// another item.
        /// </summary>
        private static MovimentoDeEstoqueBO ajuste(Repositorio repositorio, int idLocal, int idItem, string natureza, decimal quantidade, decimal valor, int? idLote = null)
        {
            var movimento = new MovimentoDeEstoqueBO { Repositorio = repositorio };
            movimento.Atualiza(new AjusteDeEstoqueDTO
            {
                Item = new AjusteDeEstoqueDTO.ItemDTO { Id = idItem, IdUnidade = 1, Nome = "ITEM" },
                Local = new AjusteDeEstoqueDTO.LocalDTO { Id = idLocal },
                Lote = idLote == null ? null : new AjusteDeEstoqueDTO.LoteDTO { Id = idLote.Value },
                Natureza = natureza,
                DataReferencia = new DateTime(2026, 3, 1),
                Quantidade = quantidade,
                Valor = valor,
                CustoMedio = quantidade == 0 ? 0 : valor / quantidade
            });
            return movimento;
        }

        [Fact]
        public void SaidaAlemDoSaldoRecusadaPelaValidacao()
        {
            naUnidade(repositorio =>
            {
                var (idLocal, idItem) = cadastra(repositorio, "UREIA");
                // Enters 10 units worth 100, an average of 10.
                var entrada = ajuste(repositorio, idLocal, idItem, "ENTRADA", 10, 100);
                repositorio.MovimentosDeEstoque.SalvaMovimento(entrada);
                repositorio.SubmitChanges();
                Assert.True(entrada.Id > 0);
                // The movement takes its user from the session opened by naUnidade.
                Assert.Equal(1, entrada.IdUsuario);

                // 12 going out against a balance of 10: the save and submit go through, and only
                // Valida reports the shortage.
                var excesso = ajuste(repositorio, idLocal, idItem, "SAIDA", 12, 120);
                repositorio.MovimentosDeEstoque.SalvaMovimento(excesso);
                repositorio.SubmitChanges();
                var erro = Assert.Throws<Exception>(() => repositorio.SaldosDeEstoque.Valida(excesso));
                Assert.Contains("Saldo insuficiente do item UREIA", erro.Message);

                // Deleting the rejected exit brings the balance back to 10; 4 out worth 40 then
                // leaves 6 worth 60, which Valida accepts.
                repositorio.MovimentosDeEstoque.ExcluiMovimento(excesso.Id);
                var baixa = ajuste(repositorio, idLocal, idItem, "SAIDA", 4, 40);
                repositorio.MovimentosDeEstoque.SalvaMovimento(baixa);
                repositorio.SubmitChanges();
                repositorio.SaldosDeEstoque.Valida(new[] { entrada, baixa });

                var saldo = repositorio.SaldosDeEstoque.ConsultaSaldoAtual(idLocal, idItem);
                Assert.Equal(6m, saldo.Quantidade);
                Assert.Equal(60m, saldo.Valor);
                Assert.Equal(10m, saldo.CustoMedio);
                // Only the entry and the exit of 4 remain for this item, so the deleted exit is no
                // longer listed.
                Assert.Equal(2, repositorio.MovimentosDeEstoque.ListaMovimentos("Ajuste", 0).Count(m => m.IdItem == idItem));
            });
        }

        [Fact]
        public void AjusteComLoteDeOutroItemRecusado()
        {
            naUnidade(repositorio =>
            {
                var (idLocal, idItem) = cadastra(repositorio, "SEMENTE");
                var outro = cadastra(repositorio, "ADUBO");
                var lote = new LoteDeEstoqueEntity { IdItemDeEstoque = outro.IdItem, Numero = "L-7" };
                WorkingUnit.GetDb().GetTable<LoteDeEstoqueEntity>().InsertOnSubmit(lote);
                WorkingUnit.GetDb().SubmitChanges();

                // The lot belongs to the ADUBO item, so the adjustment for SEMENTE is refused
                // while it is being built; the same lot on ADUBO's own item is accepted.
                var erro = Assert.Throws<Exception>(() => ajuste(repositorio, idLocal, idItem, "ENTRADA", 1, 1, lote.Id));
                Assert.StartsWith("O lote L-7 não pertence", erro.Message);
                Assert.Equal(lote.Id, ajuste(repositorio, outro.IdLocal, outro.IdItem, "ENTRADA", 1, 1, lote.Id).IdLote);
            });
        }

        [Fact]
        public void PepsAtribuiASaidaOQueSobrouDasEntradasAnteriores()
        {
            naUnidade(repositorio =>
            {
                var (idLocal, idItem) = cadastra(repositorio, "DIESEL");
                // Saves one movement per call, with the day as the only varying date part, and
                // submits each at once.
                void movimento(int dia, string natureza, decimal quantidade, decimal valor, string documento)
                {
                    repositorio.MovimentosDeEstoque.SalvaMovimento(new MovimentoDeEstoqueBO
                    {
                        IdItem = idItem, IdLocal = idLocal, IdUsuario = 1, Natureza = natureza, Quantidade = quantidade, Valor = valor,
                        DataReferencia = new DateTime(2026, 1, dia), DataEHora = DateTime.Now, NumeroDocumento = documento, Origem = "Ajuste", Multiplo = 1
                    });
                    repositorio.SubmitChanges();
                }
                // Two supplies: 10 for 100 (10 each) and 5 for 60 (12 each).
                movimento(1, "ENTRADA", 10, 100, "NF 1");
                movimento(2, "ENTRADA", 5, 60, "NF 2");
                // 8 out on day 3 consumes 8 of the first supply, leaving 2 of it and all 5 of the
                // second.
                movimento(3, "SAIDA", 8, 80, "RM 1");
                // Only this exit, on day 11, falls in the report's range that starts on day 10.
                movimento(11, "SAIDA", 4, 40, "RM 2");

                var relatorio = new DataAccess.Reader.RelatorioDeMovimentacaoDeEstoquePepsReader().Consulta(new FiltroDoRelatorioDeMovimentacaoDeEstoquePepsDTO
                {
                    IdLocalDeArmazenagem = idLocal, DataInicial = new DateTime(2026, 1, 10), DataFinal = new DateTime(2026, 1, 31)
                });
                // The exit of 4 splits into 2 from the first supply and 2 from the second.
                var linhas = Assert.Single(relatorio.ItensDeEstoque).Movimentos;
                Assert.Equal(new[] { "01/01/26 - NF 1", "02/01/26 - NF 2" }, linhas.Select(l => l.DescricaoDoSuprimento));
                Assert.Equal(new[] { 2m, 2m }, linhas.Select(l => l.QuantidadeDaMovimentacao));
                // Each line shows 20, half of the exit's own value of 40; the second supply's 2 ×
                // 12 would have given 24.
                Assert.Equal(new[] { 20m, 20m }, linhas.Select(l => l.ValorTotalDaMovimentacao));
                // Of the second supply's 5, 2 were taken, so 3 remain.
                Assert.Equal(3m, linhas[1].QuantidadeSaldo);
            });
        }

        [Fact]
        public void EquivalenciaDeFornecedorAlteradaPeloIdEIgnoradaSemRegistro()
        {
            naUnidade(repositorio =>
            {
                var equivalencias = new DataAccess.Repository.EquivalenciaFornecedorRepository();
                var equivalencia = new EquivalenciaFornecedorBO { IdFornecedor = 8, Classe = "PRODUTO", Valor = "X-1", IdEquivalente = 5 };
                equivalencias.SalvaEquivalencia(equivalencia);
                // The first save inserts, and the submit gives the object its Id.
                repositorio.SubmitChanges();
                equivalencia.IdEquivalente = 6;
                // Saving the same object again with its Id turns into an update to 6, not a second
                // row.
                equivalencias.SalvaEquivalencia(equivalencia);
                // An Id with no row behind it is skipped, so X-2 is never stored, as the single
                // key in the dictionary shows.
                equivalencias.SalvaEquivalencia(new EquivalenciaFornecedorBO { Id = 999, IdFornecedor = 8, Classe = "PRODUTO", Valor = "X-2" });
                repositorio.SubmitChanges();
                Assert.Equal(6, equivalencias.ConsultaEquivalencia(8, "PRODUTO", "X-1").IdEquivalente);
                Assert.Equal(new[] { "X-1" }, equivalencias.ListaEquivalenciasAsDictionary(8, "PRODUTO").Keys);
            });
        }

        [Fact]
        public void CustoMedioDoSaldoSegueQuantidadeEValor()
        {
            var saldo = new SaldoDeEstoqueBO { Valor = 100m, Quantidade = 3m };
            // 100 / 3 comes out rounded to four decimal places.
            Assert.Equal(33.3333m, saldo.CustoMedio);
            saldo.Quantidade = 0m;
            // A zero quantity yields 0 instead of a division by zero.
            Assert.Equal(0m, saldo.CustoMedio);
        }
    }
}
