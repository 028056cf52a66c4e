using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using BusinessObjects.service;
using DataAccess.Cache;
using DataAccess.Context;
using DataAccess.Entity;
using Xunit;

namespace Tests.BusinessObjects
{
    /// <summary>
    /// Recreates the databases TESTE_MOEDAS (operates in foreign currencies, with EURO and LIBRA)
    /// and TESTE_MOEDAS_SEM_OPERACAO (parameter off) once per run, and starts the Banco Central
    /// stand-in (stubs/BancoCentral) on the port of the test configuration's EnderecoDoServicoPTAX,
    /// serving closing rates of the last days and an opening rate of today.
    /// </summary>
    public class BancoDeMoedasFixture : IDisposable
    {
        public const string Banco = "TESTE_MOEDAS";
        public const string BancoSemOperacao = "TESTE_MOEDAS_SEM_OPERACAO";

        public readonly DateTime UltimoFechamento = DateTime.Today.AddDays(-1);
        readonly string arquivo = Path.GetTempFileName();
        readonly Process servidor;

        public BancoDeMoedasFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivoDoBanco in Directory.GetFiles(pasta, "TESTE_MOEDAS*"))
                    File.Delete(arquivoDoBanco);
            AppDataContext.CheckSchemas();

            foreach (var banco in new[] { Banco, BancoSemOperacao })
            {
                Insere(banco, new ParametroDeSistemaEntity { Nome = "OPERA_EM_MOEDAS_ESTRANGEIRAS", Valor = banco == Banco ? "S" : "N" });
                Insere(banco,
                    new MoedaEntity { Nome = "Euros ", Simbolo = "€" },
                    new MoedaEntity { Nome = "LIBRA", Simbolo = "£" });
                CacheProvider.RecuperaCache(banco).ParametrosDeSistema = null;
            }

            Func<DateTime, string> dataHora = d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            File.WriteAllText(arquivo, "{\"EUR\":[" +
                boletim(6.1000m, 6.1010m, dataHora(UltimoFechamento.AddDays(-3).AddHours(13)), "Fechamento") + "," +
                boletim(6.2020m, 6.2030m, dataHora(UltimoFechamento.AddHours(10)), "Abertura") + "," +
                boletim(6.3012m, 6.3045m, dataHora(UltimoFechamento.AddHours(13.1)), "Fechamento") + "," +
                boletim(6.9000m, 6.9100m, dataHora(DateTime.Today.AddHours(10)), "Abertura") + "]," +
                "\"GBP\":[" +
                boletim(7.2500m, 7.2600m, dataHora(UltimoFechamento.AddDays(-20).AddHours(13)), "Fechamento") + "," +
                boletim(7.4011m, 7.4050m, dataHora(UltimoFechamento.AddHours(13.1)), "Intermediário") + "]}");

            var endereco = new Uri(ConfigurationManager.AppSettings["EnderecoDoServicoPTAX"]);
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancoCentralStandIn.exe");
            servidor = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", exe, endereco.Port, arquivo))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The stand-in writes its first line once it is listening.
            Assert.StartsWith("Banco Central stand-in", servidor.StandardOutput.ReadLine());
        }

        static string boletim(decimal compra, decimal venda, string dataHora, string tipo)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{{\"paridadeCompra\":1,\"paridadeVenda\":1,\"cotacaoCompra\":{0},\"cotacaoVenda\":{1},\"dataHoraCotacao\":\"{2}\",\"tipoBoletim\":\"{3}\"}}",
                compra, venda, dataHora, tipo);
        }

        public static void Insere<T>(string banco, params T[] linhas) where T : Domain.entity.BasicEntity
        {
            try
            {
                WorkingUnit.InitWithoutSession(banco);
                WorkingUnit.GetDb().GetTable<T>().InsertAllOnSubmit(linhas);
                WorkingUnit.GetDb().SubmitChanges();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public static TResult Le<TResult>(string banco, Func<AppDataContext, TResult> leitura)
        {
            try
            {
                WorkingUnit.InitWithoutSession(banco);
                return leitura(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public void Dispose()
        {
            servidor.Kill();
            servidor.WaitForExit();
            File.Delete(arquivo);
        }
    }

    [CollectionDefinition("Moedas", DisableParallelization = true)]
    public class MoedasCollection : ICollectionFixture<BancoDeMoedasFixture>
    {
    }

    /// <summary>
    /// The daily rate updaters as the scheduler runs them: the rate of Banco Central's last closing
    /// bulletin is stored in each database that operates in foreign currencies, and the open
    /// documents in that currency are revalued in the same transaction.
    /// </summary>
    [Collection("Moedas")]
    public class AtualizadoresDeMoedasTests
    {
        private readonly BancoDeMoedasFixture fixture;

        public AtualizadoresDeMoedasTests(BancoDeMoedasFixture fixture)
        {
            this.fixture = fixture;
        }

        private static int idMoeda(string banco, string nome)
        {
            return BancoDeMoedasFixture.Le(banco, db => db.GetTable<MoedaEntity>().ToList().Single(m => m.Nome.Trim() == nome).Id);
        }

        private static ValorDeMoedaEntity[] valores(string banco, int moeda)
        {
            return BancoDeMoedasFixture.Le(banco, db => db.GetTable<ValorDeMoedaEntity>().Where(v => v.IdMoeda == moeda).ToArray());
        }

        [Fact]
        public void EuroDoUltimoFechamentoGravadoUmaVezEDocumentosEmAbertoReavaliados()
        {
            string banco = BancoDeMoedasFixture.Banco;
            int euro = idMoeda(banco, "Euros");
            BancoDeMoedasFixture.Insere(banco,
                new DocumentoEmMoedaEstrangeiraEntity { TipoDeDocumento = "Ordem de Compra", IdDocumento = 7, IdMoeda = euro, ValorEmMoedaEstrangeira = 1000m, TaxaDeCambio = 6m, ValorEmMoedaCorrente = 6000m },
                new DocumentoEmMoedaEstrangeiraEntity { TipoDeDocumento = "Conta a Receber", IdDocumento = 8, IdMoeda = euro, ValorEmMoedaEstrangeira = 250m, TaxaDeCambio = 6m, ValorEmMoedaCorrente = 1500m },
                new DocumentoEmMoedaEstrangeiraEntity { TipoDeDocumento = "Conta a Pagar", IdDocumento = 9, IdMoeda = euro, ValorEmMoedaEstrangeira = 100m, TaxaDeCambio = 5.5m, ValorEmMoedaCorrente = 550m, CambioFechado = true });

            new AtualizadorDoEuro().Executa(null);

            var gravado = Assert.Single(valores(banco, euro));
            Assert.Equal(fixture.UltimoFechamento, gravado.Data);
            Assert.Equal(6.3012m, gravado.ValorCompra);
            Assert.Equal(6.3045m, gravado.ValorVenda);

            var documentos = BancoDeMoedasFixture.Le(banco, db => db.GetTable<DocumentoEmMoedaEstrangeiraEntity>().OrderBy(d => d.IdDocumento).ToArray());
            // A payable at the selling rate, a receivable at the buying rate; a closed exchange keeps
            // its rate.
            Assert.Equal(new[] { 6.3045m, 6.3012m, 5.5m }, documentos.Select(d => d.TaxaDeCambio));
            Assert.Equal(new[] { 6304.50m, 1575.30m, 550m }, documentos.Select(d => d.ValorEmMoedaCorrente));

            // The database whose parameter turns foreign currencies off gets nothing.
            Assert.Empty(valores(BancoDeMoedasFixture.BancoSemOperacao, idMoeda(BancoDeMoedasFixture.BancoSemOperacao, "Euros")));

            // The bank's latest closing is older than today, so a later call runs again, finds that
            // rate stored and writes nothing.
            new AtualizadorDoEuro().Executa(null);
            Assert.Single(valores(banco, euro));
        }

        [Fact]
        public void LibraSemFechamentoRecenteNaoGravaNada()
        {
            // The service's window holds only an intermediate bulletin of the pound: the client
            // finds no closing rate, and the updater stores nothing.
            new AtualizadorDaLibra().Executa(null);

            Assert.Empty(valores(BancoDeMoedasFixture.Banco, idMoeda(BancoDeMoedasFixture.Banco, "LIBRA")));
        }
    }
}
