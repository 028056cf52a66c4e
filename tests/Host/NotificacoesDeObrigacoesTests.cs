/*
 * Seeds obligations in TESTE_OBRIGACOES that differ in due date, situation and responsible user,
 * including one that already has a history row for today. It then drops the history table of
 * TESTE_OBRIGACOES_FALHA, starts the notification service and forces its timer to fire once. The
 * test polls the log for that database's failure, disposes the timer while waiting for its
 * callback, and then checks the history, audit and system-notice rows each database ends with.
 * Every database access goes through naUnidade, which opens one transaction per call on the static
 * WorkingUnit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using Xunit;
using Notificacoes = VeldeVik.scheduled.NotificacoesDeObrigacoesService;

namespace Tests.Host
{
    /// <summary>
    /// Recreates the databases TESTE_OBRIGACOES and TESTE_OBRIGACOES_FALHA once per run.
    /// </summary>
    public class BancoDeObrigacoesFixture
    {
        public BancoDeObrigacoesFixture()
        {
            // Makes relative paths resolve against the test binaries' folder rather than wherever
            // the runner started.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // On a first run the folder may not exist yet, and then nothing is deleted.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_OBRIGACOES*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// Tests in this collection never run alongside other collections, because LoggerWriter and
    /// WorkingUnit are used statically and both tests write the process-wide log.
    /// </summary>
    [CollectionDefinition("Obrigacoes", DisableParallelization = true)]
    public class ObrigacoesCollection : ICollectionFixture<BancoDeObrigacoesFixture>
    {
    }

    /// <summary>
    /// The scheduled obligation notices, started as the service starts them and fired through their
    /// timer. TESTE_OBRIGACOES_FALHA comes right after TESTE_OBRIGACOES in SelleZa.xml, so once its
    /// failure is logged the first one is done.
    /// </summary>
    [Collection("Obrigacoes")]
    public class NotificacoesDeObrigacoesTests
    {
        private const string Banco = "TESTE_OBRIGACOES";
        private const string BancoComFalha = "TESTE_OBRIGACOES_FALHA";

        /// <summary>
        /// Commits only when trabalho returns; if it throws, the commit is skipped, the exception
        /// propagates, and FinalizeWork still runs in the finally block.
        /// </summary>
        private static T naUnidade<T>(string banco, Func<AppDataContext, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(banco);
                WorkingUnit.StartTransaction();
                T resultado = trabalho(WorkingUnit.GetDb());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// A negative diasParaVencer gives an overdue date. The Id is read after SubmitChanges, so
        /// it is the value the database generated.
        /// </summary>
        private static int obrigacao(string banco, string descricao, int diasParaVencer, string situacao, int idUsuario, int antecedencia = 5)
        {
            return naUnidade(banco, db =>
            {
                var obrigacao = new AgendaDeObrigacaoEntity
                {
                    Descricao = descricao, DataDeVencimento = DateTime.Today.AddDays(diasParaVencer), Situacao = situacao,
                    IdUsuarioResponsavel = idUsuario, DiasDeAntecedencia = antecedencia
                };
                db.GetTable<AgendaDeObrigacaoEntity>().InsertOnSubmit(obrigacao);
                db.SubmitChanges();
                return obrigacao.Id;
            });
        }

        [Fact]
        public void ObrigacoesEmAbertoNoPrazoDeAvisoSaoNotificadasUmaVezPorDia()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host-obrigacoes.log");
            File.Delete(log);
            LoggerWriter.Init(log);

            // Worked cases: due in 3 days with a 5-day notice window gives a notice to user 7, and
            // due in 10 days is outside the window. The overdue one still in progress goes to user
            // 8, the concluded one is skipped, and the one due today already has a history row.
            int aVencer = obrigacao(Banco, "DCTF DE MAIO", 3, "Em aberto", 7);
            obrigacao(Banco, "SPED FISCAL", 10, "Em aberto", 7);
            int vencida = obrigacao(Banco, "GIA DE ABRIL", -2, "Em andamento", 8);
            obrigacao(Banco, "DIRF", -2, "Concluída", 8);
            int jaAvisada = obrigacao(Banco, "EFD REINF", 0, "Em aberto", 7);
            naUnidade(Banco, db =>
            {
                // A history row at 01:00 today counts as already notified today, so the service
                // must not notify this obligation again.
                db.GetTable<HistoricoDeNotificacaoDeObrigacaoEntity>().InsertOnSubmit(new HistoricoDeNotificacaoDeObrigacaoEntity { IdAgendaDeObrigacao = jaAvisada, IdUsuario = 7, DataEHora = DateTime.Today.AddHours(1) });
                db.SubmitChanges();
                return 0;
            });
            // The other database fails on its history: its notices roll back with it.
            obrigacao(BancoComFalha, "DCTF DE MAIO", 0, "Em aberto", 7);
            // Without its history table this database's run fails, and the assertion at the end
            // expects none of its notices to remain.
            naUnidade(BancoComFalha, db => db.ExecuteCommand("DROP TABLE HistoricoDeNotificacaoDeObrigacao"));

            Notificacoes.Inicializa();
            try
            {
                // Fires once after 50 ms with no period, so the test does not wait for the
                // service's own schedule.
                Notificacoes.Timer.Change(TimeSpan.FromMilliseconds(50), Timeout.InfiniteTimeSpan);
                var relogio = Stopwatch.StartNew();
                while (!(File.Exists(log) && File.ReadAllText(log).Contains("Falha na notificação de obrigações - " + BancoComFalha)))
                {
                    Assert.True(relogio.Elapsed < TimeSpan.FromSeconds(30), "O agendamento não rodou a tempo.");
                    Thread.Sleep(100);
                }
            }
            finally
            {
                // The run goes on through the other databases: the timer ends once it is over.
                using (var fim = new ManualResetEvent(false))
                {
                    // Timer.Dispose(WaitHandle) signals fim only after any running callback has
                    // finished, so the queries below see a completed run.
                    Notificacoes.Timer.Dispose(fim);
                    fim.WaitOne(TimeSpan.FromSeconds(30));
                }
            }

            // The seeded row is excluded. Ordering by Id makes the next assertion also fix the
            // order of writing: the overdue notice first, then the one about to fall due.
            var historico = naUnidade(Banco, db => db.GetTable<HistoricoDeNotificacaoDeObrigacaoEntity>().Where(h => h.IdAgendaDeObrigacao != jaAvisada).OrderBy(h => h.Id).ToArray());
            Assert.Equal(new[] { vencida, aVencer }, historico.Select(h => h.IdAgendaDeObrigacao));
            Assert.Equal(new[] { 8, 7 }, historico.Select(h => h.IdUsuario));
            // One audit row per history row, whose IdOrigem is that row's Id.
            var auditoria = naUnidade(Banco, db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == "HISTÓRICO DE NOTIFICAÇÃO DE OBRIGAÇÃO").Select(t => t.IdOrigem).OrderBy(i => i).ToArray());
            Assert.Equal(historico.Select(h => h.Id), auditoria);

            // The responsible users see them among their system notices.
            var doUsuario7 = naUnidade(Banco, db => new NotificacaoDoSistemaReader().ListaNotificacoes(7, 1));
            var aviso = Assert.Single(doUsuario7);
            Assert.Equal("Obrigação a vencer", aviso.Titulo);
            // The date is formatted dd/MM/yyyy and followed by the situation in parentheses.
            Assert.Equal($"DCTF DE MAIO vence em {DateTime.Today.AddDays(3):dd/MM/yyyy} (Em aberto).", aviso.Mensagem);
            Assert.Equal("Obrigação vencida", Assert.Single(naUnidade(Banco, db => new NotificacaoDoSistemaReader().ListaNotificacoes(8, 1))).Titulo);

            // The notices of the failed database were rolled back together with its history
            // insert.
            Assert.Empty(naUnidade(BancoComFalha, db => db.GetTable<NotificacaoDoSistemaEntity>().ToArray()));
        }
    }
}
