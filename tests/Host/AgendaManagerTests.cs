using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BusinessObjects.service;
using DataAccess.Cache;
using DataAccess.Context;
using DataAccess.Entity;
using Tests.BusinessObjects;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Recreates the database TESTE_AGENDA once per run: it operates in foreign currencies and has
    /// the euro.
    /// </summary>
    public class BancoDaAgendaFixture
    {
        public const string Banco = "TESTE_AGENDA";

        public BancoDaAgendaFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            BancoDeMoedasFixture.Insere(Banco, new ParametroDeSistemaEntity { Nome = "OPERA_EM_MOEDAS_ESTRANGEIRAS", Valor = "S" });
            BancoDeMoedasFixture.Insere(Banco, new MoedaEntity { Nome = "EURO", Simbolo = "€" });
            CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
        }
    }

    [CollectionDefinition("Agenda", DisableParallelization = true)]
    public class AgendaCollection : ICollectionFixture<BancoDaAgendaFixture>
    {
    }

    /// <summary>
    /// The currency updates as AgendaManager schedules them, against the Banco Central stand-in
    /// (stubs/BancoCentral) on the port of the test configuration's EnderecoDoServicoPTAX.
    /// </summary>
    [Collection("Agenda")]
    public class AgendaManagerTests
    {
        private static void espera(Func<bool> condicao)
        {
            var relogio = Stopwatch.StartNew();
            while (!condicao())
            {
                Assert.True(relogio.Elapsed < TimeSpan.FromSeconds(30), "O agendamento não rodou a tempo.");
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void EuroAgendadoTentaDeNovoQuandoOBancoCentralNaoResponde()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host-agenda.log");
            File.Delete(log);
            LoggerWriter.Init(log);
            string cotacoes = Path.GetTempFileName();
            Process servidor = null;
            // A closing three days ago: the updater's day stays open for the currency tests after this one.
            DateTime fechamento = DateTime.Today.AddDays(-3);
            AgendaManager.Inicializa();
            var euro = AgendaManager.Timers[0];
            try
            {
                int idEuro = BancoDeMoedasFixture.Le(BancoDaAgendaFixture.Banco, db => db.GetTable<MoedaEntity>().ToList().Single(m => m.Nome == "EURO").Id);
                Func<ValorDeMoedaEntity[]> valores = () => BancoDeMoedasFixture.Le(BancoDaAgendaFixture.Banco, db => db.GetTable<ValorDeMoedaEntity>().Where(v => v.IdMoeda == idEuro).ToArray());

                // Banco Central does not answer: the run is logged and nothing is stored.
                euro.Change(TimeSpan.FromMilliseconds(50), Timeout.InfiniteTimeSpan);
                espera(() => File.Exists(log) && File.ReadAllText(log).Contains("Falha na atualização de cotação de moeda"));
                Assert.Empty(valores());

                File.WriteAllText(cotacoes, string.Format(CultureInfo.InvariantCulture,
                    "{{\"EUR\":[{{\"paridadeCompra\":1,\"paridadeVenda\":1,\"cotacaoCompra\":6.4321,\"cotacaoVenda\":6.4399,\"dataHoraCotacao\":\"{0:yyyy-MM-dd} 13:04:00.000\",\"tipoBoletim\":\"Fechamento\"}}]}}", fechamento));
                var endereco = new Uri(ConfigurationManager.AppSettings["EnderecoDoServicoPTAX"]);
                var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancoCentralStandIn.exe");
                servidor = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", exe, endereco.Port, cotacoes))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                Assert.StartsWith("Banco Central stand-in", servidor.StandardOutput.ReadLine());

                // The next run of the same timer stores the closing rate.
                euro.Change(TimeSpan.FromMilliseconds(50), Timeout.InfiniteTimeSpan);
                espera(() => valores().Any());
                var gravado = valores().Single();
                Assert.Equal(fechamento, gravado.Data);
                Assert.Equal(6.4321m, gravado.ValorCompra);
                Assert.Equal(6.4399m, gravado.ValorVenda);
            }
            finally
            {
                // The timers would fire again later in the run, among other tests' databases; they
                // end once the run going through the databases is over.
                foreach (var timer in AgendaManager.Timers)
                    using (var fim = new ManualResetEvent(false))
                    {
                        timer.Dispose(fim);
                        fim.WaitOne(TimeSpan.FromSeconds(30));
                    }
                // The updater read the parameters of every database through the cache; the tests
                // that follow write theirs straight into their tables.
                foreach (var banco in AppDataContext.Parameters.DatabaseNames)
                    CacheProvider.RecuperaCache(banco).ParametrosDeSistema = null;
                if (servidor != null)
                {
                    servidor.Kill();
                    servidor.WaitForExit();
                }
                File.Delete(cotacoes);
            }
        }
    }
}
