/*
 * Checks that stock events from a stock card recalculation, handed to EventosService after the
 * commit, end up in the EventoDeEstoque table a short time later. Events the caller already saved
 * are not written a second time. When the database fails, the events are kept and written at a
 * later hand-over. Each step runs through naUnidade, which wraps its work in a session and
 * transaction. The tests poll with espera because publishing is asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BusinessObjects.service;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Estoques;
using Domain.Evento;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Recreates the databases TESTE_EVENTOS and TESTE_EVENTOS_FALHA once per run.
    /// </summary>
    public class BancoDeEventosFixture
    {
        /// <summary>
        /// Deletes every file in BancosDeTeste whose name starts with TESTE_EVENTOS, which covers
        /// both TESTE_EVENTOS and TESTE_EVENTOS_FALHA, and then runs CheckSchemas.
        /// </summary>
        public BancoDeEventosFixture()
        {
            // Makes relative paths used later in the run resolve against the test output folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_EVENTOS*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// Keeps these tests from running alongside other collections, since they share
    /// EventosService's static state and the log file.
    /// </summary>
    [CollectionDefinition("Eventos", DisableParallelization = true)]
    public class EventosCollection : ICollectionFixture<BancoDeEventosFixture>
    {
    }

    /// <summary>
    /// EventosService as the services use it: the events of a stock card recalculation handed
    /// over after the commit, published by the service that Service.OnStart starts.
    /// </summary>
    [Collection("Eventos")]
    public class EventosServiceTests
    {
        private const string Banco = "TESTE_EVENTOS";

        /// <summary>
        /// Opens a session as user 1 on the given database and runs the work in one transaction. If
        /// the work throws, the commit is skipped, but FinalizeWork still runs.
        /// </summary>
        private static void naUnidade(string banco, Action<Repositorio> trabalho)
        {
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            var sessao = SessionController.CreateSession(banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" });
            try
            {
                WorkingUnit.Init(sessao.SessionId);
                WorkingUnit.StartTransaction();
                trabalho(new Repositorio());
                WorkingUnit.CommitTransaction();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The day falls in May 2026. The quantity is used both as the number of volumes and as the
        /// moved quantity, and the value defaults to 0, as for a withdrawal.
        /// </summary>
        private static FichaDeEstoqueBO.Item movimento(string natureza, int dia, decimal quantidade, decimal valor = 0M)
        {
            return new FichaDeEstoqueBO.Item
            {
                DataEHora = DateTime.Now, DataReferencia = new DateTime(2026, 5, dia), Historico = natureza + " DE TESTE",
                IdUnidadeDeMedida = 1, IdUnidadeDeVolume = 1, IdUsuario = 1, Multiplo = 1, Natureza = natureza,
                NumeroDeVolumes = quantidade, Origem = "Teste", QuantidadeMovimento = quantidade, ValorMovimento = valor
            };
        }

        /// <summary>
        /// Saves movements on a card of the item at location 1, as the services do, and returns the
        /// events of its recalculation; saveNaTransacao saves them in the same transaction too.
        /// </summary>
        private static List<EventoBO> movimentaFicha(string banco, int idItem, bool salvaNaTransacao, params FichaDeEstoqueBO.Item[] itens)
        {
            // Captured through the closure, because naUnidade returns nothing.
            List<EventoBO> eventos = null;
            naUnidade(banco, repositorio =>
            {
                // Single throws unless exactly one card exists for location 1 and this item.
                var ficha = repositorio.FichasDeEstoque.ListaFichas(new List<FichaDeEstoqueBO.Chave> { new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = 1, IdItemDeEstoque = idItem } }, new DateTime(2026, 5, 1)).Single();
                repositorio.Associa(new[] { ficha });
                ficha.Itens.AddRange(itens);
                // The recalculation runs after the new items are added and before the card is
                // saved, so its events reflect those movements.
                eventos = ficha.Recalcula();
                repositorio.FichasDeEstoque.SalvaFicha(ficha);
                repositorio.SubmitChanges();
                // The events are written only after the card's own SubmitChanges, but still inside
                // the same transaction.
                if (salvaNaTransacao)
                {
                    repositorio.Eventos.SalvaEventos(eventos);
                    repositorio.SubmitChanges();
                }
            });
            return eventos;
        }

        private static EventoDeEstoqueEntity[] eventosGravados(string banco, int idItem)
        {
            EventoDeEstoqueEntity[] gravados = null;
            // Reads inside its own session, ordered by Id so results come back in insertion order.
            naUnidade(banco, repositorio => gravados = WorkingUnit.GetDb().GetTable<EventoDeEstoqueEntity>().Where(e => e.IdItemDeEstoque == idItem).OrderBy(e => e.Id).ToArray());
            return gravados;
        }

        private static void espera(Func<bool> condicao)
        {
            var relogio = Stopwatch.StartNew();
            // Checks every 100 ms and fails the test once 30 seconds have passed without the
            // condition holding.
            while (!condicao())
            {
                Assert.True(relogio.Elapsed < TimeSpan.FromSeconds(30), "Os eventos não foram publicados a tempo.");
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void EventosEntreguesAposOCommitSaoGravadosUmaVez()
        {
            EventosService.Inicializa();

            // A withdrawal (as the integration and Nuntec services do): the events exist only in
            // memory until handed over.
            var eventos = movimentaFicha(Banco, 10, false, movimento("ENTRADA", 2, 10, 100), movimento("SAIDA", 3, 4));
            // Before the hand-over, nothing for item 10 is stored.
            Assert.Empty(eventosGravados(Banco, 10));
            EventosService.IncluiEventos(Banco, eventos);
            espera(() => eventosGravados(Banco, 10).Any());
            // Only one event is stored. Entering 10 units for 100 gives an average cost of 10, and
            // after withdrawing 4, 6 units remain, worth 6 × 10 = 60.
            var gravado = eventosGravados(Banco, 10).Single();
            Assert.Equal(EventoBO.AlteracaoDeCustoMedio, gravado.Tipo);
            Assert.Equal(1, gravado.IdLocalDeArmazenagem);
            Assert.Equal(new DateTime(2026, 5, 2), gravado.DataReferencia);
            Assert.Equal(6m, gravado.Quantidade);
            Assert.Equal(60m, gravado.Valor);
            Assert.Equal(10m, gravado.CustoMedio);

            // A sale or fill-up saves its events in its own transaction: handing them over does
            // not write them twice, while the others of the same hand-over are written.
            var jaGravados = movimentaFicha(Banco, 20, true, movimento("ENTRADA", 2, 5, 50));
            // Item 20's event already has a row before the hand-over, while item 30's event (1
            // unit for 7) exists only in memory.
            var outros = movimentaFicha(Banco, 30, false, movimento("ENTRADA", 2, 1, 7));
            EventosService.IncluiEventos(Banco, jaGravados.Concat(outros).ToList());
            // The test waits on item 30 because item 20 already has a row before the hand-over.
            espera(() => eventosGravados(Banco, 30).Any());
            Assert.Single(eventosGravados(Banco, 20));
            Assert.Equal(7m, eventosGravados(Banco, 30).Single().CustoMedio);
        }

        [Fact]
        public void FalhaNoBancoGuardaOsEventosParaAProximaRodada()
        {
            const string falha = "TESTE_EVENTOS_FALHA";
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host-eventos.log");
            File.Delete(log);
            LoggerWriter.Init(log);
            EventosService.Inicializa();

            var eventos = movimentaFicha(falha, 40, false, movimento("ENTRADA", 2, 2, 10));
            // Dropping the table in the second database makes publishing fail.
            naUnidade(falha, repositorio => WorkingUnit.GetDb().ExecuteCommand("DROP TABLE EventoDeEstoque"));
            EventosService.IncluiEventos(falha, eventos);
            // The logged count is 1, matching the single event handed over.
            espera(() => File.Exists(log) && File.ReadAllText(log).Contains("Falha ao publicar 1 evento(s) de estoque do banco " + falha));
            // The event still has Id 0, so it was never stored.
            Assert.Equal(0, eventos.Single().Id);

            // Once the database is whole again, the next hand-over (of any database) saves the
            // kept events along with its own.
            AppDataContext.CheckSchemas();
            var proximos = movimentaFicha(Banco, 50, false, movimento("ENTRADA", 2, 3, 9));
            EventosService.IncluiEventos(Banco, proximos);
            espera(() => eventosGravados(falha, 40).Any() && eventosGravados(Banco, 50).Any());
            // The kept event reaches the failing database with the cost of 2 units entered for 10,
            // which is 5.
            Assert.Equal(5m, eventosGravados(falha, 40).Single().CustoMedio);
        }
    }
}
