/*
 * Runs the scheduled maintenance job against a freshly recreated TESTE_FROTA and checks the rows
 * it leaves behind. Rules and edits are written through short committed units of work. The job is
 * then started or re-fired through its timer, and the test polls the audit table or the log file
 * until that run's effects appear. Each step of the single test builds on the database state the
 * step before left, so the steps only work in their written order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DataAccess.Context;
using DataAccess.Entity;
using Xunit;
using Agenda = VeldeVik.scheduled.AgendaDeManutencoesService;

namespace Tests.Frota
{
    /// <summary>
    /// Recreates the database TESTE_FROTA once per run.
    /// </summary>
    public class BancoDeFrotaFixture
    {
        public BancoDeFrotaFixture()
        {
            // Relative paths then resolve from the test binaries' folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Files of TESTE_FROTA left by an earlier run are deleted before CheckSchemas, so the
            // assertions see no rows from that run.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_FROTA*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// Every class in the Frota collection shares one fixture instance and runs in sequence, so the
    /// database is set up once and no two tests touch it at the same time.
    /// </summary>
    [CollectionDefinition("Frota", DisableParallelization = true)]
    public class FrotaCollection : ICollectionFixture<BancoDeFrotaFixture>
    {
    }

    /// <summary>
    /// The scheduled job, started as the service starts it (Inicializa) and fired again through its
    /// timer. TESTE_FROTA is the last database of SelleZa.xml, so once its rows show the run is over.
    /// </summary>
    [Collection("Frota")]
    public class AgendaDeManutencoesTests
    {
        private const string Banco = "TESTE_FROTA";
        private const string Tela = "AGENDA DE MANUTENÇÕES";

        /// <summary>
        /// Opens a sessionless unit on TESTE_FROTA, runs trabalho inside a transaction and commits
        /// before returning its result. If trabalho throws, the commit is skipped, but FinalizeWork
        /// still closes the unit.
        /// </summary>
        private static T naUnidade<T>(Func<AppDataContext, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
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
        /// Inserts a maintenance rule for fixed-asset item 7 and returns its id. The id is read
        /// after SubmitChanges, which is when it is filled in.
        /// </summary>
        private static int regra(string descricao, int intervalo, DateTime inicio, bool ativa = true)
        {
            return naUnidade(db =>
            {
                var regra = new RegraDeManutencaoEntity
                {
                    IdItemDeImobilizado = 7, Descricao = descricao, IntervaloEmDias = intervalo, DataInicial = inicio, Ativa = ativa
                };
                db.GetTable<RegraDeManutencaoEntity>().InsertOnSubmit(regra);
                db.SubmitChanges();
                return regra.Id;
            });
        }

        private static ManutencaoAgendadaEntity[] manutencoes(int idRegra)
        {
            // Sorting by Id puts the rows in insertion order, so Last is the newest maintenance of
            // the rule.
            return naUnidade(db => db.GetTable<ManutencaoAgendadaEntity>().Where(m => m.IdRegraDeManutencao == idRegra).OrderBy(m => m.Id).ToArray());
        }

        private static TransacaoRealizadaEntity[] auditoria()
        {
            // Only audit rows of the agenda screen count; the polling conditions compare their
            // total against the expected number of actions so far.
            return naUnidade(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == Tela).OrderBy(t => t.Id).ToArray());
        }

        /// <summary>
        /// Polls condicao every 100 ms. After 30 seconds the Assert fails inside the loop and ends
        /// the test.
        /// </summary>
        private static void espera(Func<bool> condicao)
        {
            var relogio = Stopwatch.StartNew();
            while (!condicao())
            {
                Assert.True(relogio.Elapsed < TimeSpan.FromSeconds(30), "O agendamento não rodou a tempo.");
                Thread.Sleep(100);
            }
        }

        private static void dispara()
        {
            // A 50 ms due time with an infinite period makes the timer fire exactly once more.
            Agenda.Timer.Change(TimeSpan.FromMilliseconds(50), Timeout.InfiniteTimeSpan);
        }

        [Fact]
        public void GeraAsProximasManutencoesDoPlanoAuditaERecuaNaFalha()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "frota-agenda.log");
            File.Delete(log);
            // The job's failure message is only visible in this log, so logging is pointed at a
            // fresh file; the finally block detaches it again.
            LoggerWriter.Init(log);
            try
            {
                int troca = regra("TROCA DE ÓLEO", 30, new DateTime(2026, 1, 1));
                int inativa = regra("REVISÃO ANTIGA", 10, new DateTime(2026, 1, 1), ativa: false);

                // First run: the pending maintenance of the active rule, 30 days after its start.
                Agenda.Inicializa(TimeSpan.FromMilliseconds(50), Timeout.InfiniteTimeSpan);
                // The job's first audit row is the signal that it has finished.
                espera(() => auditoria().Any());
                var primeira = manutencoes(troca).Single();
                Assert.Equal(new DateTime(2026, 1, 31), primeira.DataPrevista);
                Assert.Null(primeira.DataRealizada);
                Assert.Equal("TROCA DE ÓLEO", primeira.Descricao);
                Assert.Equal(7, primeira.IdItemDeImobilizado);
                Assert.Empty(manutencoes(inativa));
                var inclusao = auditoria().Single();
                Assert.Equal("INCLUSÃO", inclusao.Acao);
                Assert.Equal(primeira.Id, inclusao.IdOrigem);

                // Second run: the interval grew (the pending one moves: ALTERAÇÃO) and a rule came
                // in (a new one: INCLUSÃO).
                naUnidade(db =>
                {
                    // Raising the interval from 30 to 45 days should move the still-pending
                    // maintenance to the start date plus 45 days, keeping the same Id.
                    db.GetTable<RegraDeManutencaoEntity>().Cast<RegraDeManutencaoEntity>().Where(r => r.Id == troca).First().IntervaloEmDias = 45;
                    db.SubmitChanges();
                    return 0;
                });
                int lavagem = regra("LAVAGEM", 10, new DateTime(2026, 2, 1));
                dispara();
                espera(() => auditoria().Length == 3);
                var movida = manutencoes(troca).Single();
                Assert.Equal(primeira.Id, movida.Id);
                Assert.Equal(new DateTime(2026, 2, 15), movida.DataPrevista);
                var nova = manutencoes(lavagem).Single();
                // A new rule gets its first maintenance at its start date plus 10 days.
                Assert.Equal(new DateTime(2026, 2, 11), nova.DataPrevista);
                var segunda = auditoria().Skip(1).ToArray();
                Assert.Contains(segunda, t => t.Acao == "ALTERAÇÃO" && t.IdOrigem == movida.Id);
                Assert.Contains(segunda, t => t.Acao == "INCLUSÃO" && t.IdOrigem == nova.Id);

                // Third run: the oil change was done, but a rule without interval fails the run:
                // nothing of it stays.
                naUnidade(db =>
                {
                    db.GetTable<ManutencaoAgendadaEntity>().Cast<ManutencaoAgendadaEntity>().Where(m => m.Id == movida.Id).First().DataRealizada = new DateTime(2026, 2, 20);
                    db.SubmitChanges();
                    return 0;
                });
                int semIntervalo = regra("CALIBRAGEM", 0, new DateTime(2026, 2, 1));
                dispara();
                // Built from the id of the zero-interval rule, so it matches only this run's
                // failure.
                string falha = $"Falha no agendamento de manutenções - Regra de manutenção {semIntervalo} sem intervalo em dias!";
                espera(() => File.Exists(log) && File.ReadAllText(log).Contains(falha));
                // The oil change was marked done, yet no successor exists and the audit count is
                // still 3: the failed run wrote nothing.
                Assert.Single(manutencoes(troca));
                Assert.Empty(manutencoes(semIntervalo));
                Assert.Equal(3, auditoria().Length);

                // Once the rule is mended, the next run schedules the oil change 45 days after it was done.
                naUnidade(db =>
                {
                    // An inactive rule is skipped, as the first run showed, so the next run no
                    // longer fails on it.
                    db.GetTable<RegraDeManutencaoEntity>().Cast<RegraDeManutencaoEntity>().Where(r => r.Id == semIntervalo).First().Ativa = false;
                    db.SubmitChanges();
                    return 0;
                });
                dispara();
                espera(() => auditoria().Length == 4);
                var proxima = manutencoes(troca).Last();
                // The done date set in the third run plus the 45-day interval gives this expected
                // date.
                Assert.Equal(new DateTime(2026, 4, 6), proxima.DataPrevista);
                Assert.Equal("INCLUSÃO", auditoria().Last().Acao);
                Assert.Equal(proxima.Id, auditoria().Last().IdOrigem);
            }
            finally
            {
                LoggerWriter.Init(null);
            }
        }
    }
}
