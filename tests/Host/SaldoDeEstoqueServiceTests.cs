/*
 * Inserts stock movements into TESTE_SALDOS and drops the movement table of TESTE_SALDOS_FALHA. It
 * then starts SaldoDeEstoqueService and polls the log until the last configured database reports
 * success or failure. Finally it asserts that the lot with a negative balance and the failing
 * database were both logged. Unlike the obligation tests, naUnidade here opens no transaction:
 * each SubmitChanges or ExecuteCommand stands on its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BusinessObjects.service;
using DataAccess.Context;
using Domain.entity;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Recreates the databases TESTE_SALDOS and TESTE_SALDOS_FALHA once per run.
    /// </summary>
    public class BancoDeSaldosFixture
    {
        public BancoDeSaldosFixture()
        {
            // Relative paths then resolve against the test binaries' folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_SALDOS*"))
                    File.Delete(arquivo);
            // Runs only after the old TESTE_SALDOS* files are gone.
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// Disables parallel runs with other collections, since the log and WorkingUnit are static.
    /// </summary>
    [CollectionDefinition("Saldos", DisableParallelization = true)]
    public class SaldosCollection : ICollectionFixture<BancoDeSaldosFixture>
    {
    }

    /// <summary>
    /// The stock balance check that Service.OnStart starts.
    /// </summary>
    [Collection("Saldos")]
    public class SaldoDeEstoqueServiceTests
    {
        private static void naUnidade(string banco, Action<AppDataContext> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(banco);
                trabalho(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Only item, lot, nature and quantity vary. The value is always ten times the quantity,
        /// for example 5 units give 50.
        /// </summary>
        private static MovimentoDeEstoque movimento(int idItem, int? idLote, string natureza, decimal quantidade)
        {
            return new MovimentoDeEstoque
            {
                IdItem = idItem, IdLocal = 1, IdLote = idLote, IdUsuario = 1, DataReferencia = new DateTime(2026, 5, 1), DataEHora = DateTime.Now,
                Natureza = natureza, Quantidade = quantidade, Valor = quantidade * 10, Origem = "Teste", IdUnidadeDeMedida = 1, Multiplo = 1,
                NumeroDeVolumes = quantidade, IdUnidadeDeVolume = 1
            };
        }

        [Fact]
        public void SaldosNegativosPorLoteVaoParaOLogEUmBancoComFalhaNaoParaOsOutros()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host-saldos.log");
            File.Delete(log);
            LoggerWriter.Init(log);
            naUnidade("TESTE_SALDOS", db =>
            {
                // Worked balances: item 1 is 10 − 4 = 6 with no lot. Lot 5 of item 2 is 2 − 5 =
                // −3, and the lot-less entry of 5 brings the item's total to 2.
                db.GetTable<MovimentoDeEstoque>().InsertAllOnSubmit(new[]
                {
                    movimento(1, null, "ENTRADA", 10), movimento(1, null, "SAIDA", 4),
                    // Item 2 has 2 units over all, but its lot 5 is 3 short.
                    movimento(2, 5, "ENTRADA", 2), movimento(2, 5, "SAIDA", 5), movimento(2, null, "ENTRADA", 5)
                });
                db.SubmitChanges();
            });
            // With its movement table gone, this database's check has to fail and be logged.
            naUnidade("TESTE_SALDOS_FALHA", db => db.ExecuteCommand("DROP TABLE MovimentoDeEstoque"));

            // Nothing else here starts the check; the test only waits on the log.
            new SaldoDeEstoqueService().Inicializa();

            // Waits for the last database, so the check is over before the next tests.
            string ultimo = AppDataContext.Parameters.DatabaseNames.Last();
            var relogio = Stopwatch.StartNew();
            while (!(File.Exists(log) && (File.ReadAllText(log).Contains(ultimo + " - Saldos de estoque verificados") || File.ReadAllText(log).Contains("estoque - " + ultimo + " - "))))
            {
                Assert.True(relogio.Elapsed < TimeSpan.FromSeconds(30), "A verificação não rodou a tempo.");
                Thread.Sleep(100);
            }
            // The log is read once after the loop, so all three assertions see the same text.
            string texto = File.ReadAllText(log);
            Assert.Contains("Falha na verificação dos saldos de estoque - TESTE_SALDOS_FALHA", texto);
            // Only the lot-5 balance is reported: the item-level total of 2 and item 1's 6 are not
            // negative.
            Assert.Contains("TESTE_SALDOS - Saldo de estoque negativo do item 2 no local 1 lote 5: -3", texto);
            // The count of 1 confirms no other item, lot or location was reported negative.
            Assert.Contains("TESTE_SALDOS - Saldos de estoque verificados: 1 negativo(s).", texto);
        }
    }
}
