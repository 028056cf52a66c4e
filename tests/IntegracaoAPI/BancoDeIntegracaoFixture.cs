using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// Recreates TESTE_INTEGRACAO_API once per run, stores the integrator's token in it and opens
    /// IntegracaoAPIService on a free local port with the REST binding, as the host opens it.
    /// </summary>
    public class BancoDeIntegracaoFixture : IDisposable
    {
        public const string Banco = "TESTE_INTEGRACAO_API";
        public const string Token = "TOKEN-DO-INTEGRADOR-DE-TESTE";
        public static string Endereco;
        private readonly WebServiceHost host;

        public BancoDeIntegracaoFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            Grava(new TokenDeAutenticacaoEntity { Token = Token });

            var ouvinte = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            int porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            Endereco = "http://127.0.0.1:" + porta + "/ws/v1/IntegracaoAPI.svc";
            host = new WebServiceHost(typeof(IntegracaoAPIService), new Uri(Endereco));
            host.AddServiceEndpoint(typeof(IIntegracaoAPIService), new WebHttpBinding(), "").Behaviors.Add(new WebHttpBehavior());
            // Mono's ServiceHost.Open leaves an ambient transaction on the thread that opens it.
            var abertura = new System.Threading.Thread(() => host.Open());
            abertura.Start();
            abertura.Join();
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// Writes the rows, committed, so that the service sees them.
        /// </summary>
        public static void Grava(params BasicEntity[] linhas)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                foreach (var linha in linhas)
                    WorkingUnit.GetDb().GetTable(linha.GetType()).InsertOnSubmit(linha);
                WorkingUnit.GetDb().SubmitChanges();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public static MovimentoDeEstoque Movimento(int item, int local, string natureza, decimal quantidade, decimal valor, DateTime data) => new MovimentoDeEstoque
        {
            IdItem = item, IdLocal = local, IdUsuario = 1, DataReferencia = data, DataEHora = DateTime.Now, Natureza = natureza, Quantidade = quantidade, Valor = valor,
            Origem = "Ajuste", IdUnidadeDeMedida = 1, Multiplo = 1, NumeroDeVolumes = 1, IdUnidadeDeVolume = 1
        };

        public static LancamentoContabilEntity Lancamento(DateTime data, int ano = 1, bool previsao = false, string origem = "Manual", int idOrigem = 1) =>
            new LancamentoContabilEntity { IdEmpresa = 1, IdAnoAgricola = ano, DataReferencia = data, Historico = "HISTÓRICO", Origem = origem, IdOrigem = idOrigem, IsPrevisao = previsao };

        /// <summary>
        /// A line of the entry: a debit (positive value) or a credit (negative).
        /// </summary>
        public static PartidaContabil Partida(LancamentoContabilEntity lancamento, int conta, decimal valor, int? centro = null) => new PartidaContabil
        {
            IdLancamento = lancamento.Id, IdContaContabil = conta, IdCentroDeCusto = centro, ValorDebito = valor > 0 ? valor : (decimal?)null, ValorCredito = valor < 0 ? -valor : (decimal?)null
        };

        /// <summary>
        /// The CSV line that holds the mark, by column title.
        /// </summary>
        public static Dictionary<string, string> Linha(List<string[]> csv, string marca)
        {
            var valores = Assert.Single(csv.Skip(1), l => l.Contains(marca));
            return csv[0].Zip(valores, (titulo, valor) => (titulo, valor)).ToDictionary(p => p.titulo, p => p.valor);
        }

        /// <summary>
        /// A read of the database, after the service has committed.
        /// </summary>
        public static T Le<T>(Func<AppDataContext, T> consulta)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                return consulta(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The status and body of a GET, or of a POST of the body (JSON; as text/plain on a Stream
        /// operation, whose JSON Content-Type crashes Mono's dispatcher).
        /// </summary>
        public static (HttpStatusCode, string) Chama(string rota, string corpo = null, string tipo = "application/json", Encoding codificacao = null)
        {
            var pedido = (HttpWebRequest)WebRequest.Create(Endereco + rota);
            if (corpo != null)
            {
                pedido.Method = "POST";
                pedido.ContentType = tipo;
                var bytes = Encoding.UTF8.GetBytes(corpo);
                using (var saida = pedido.GetRequestStream())
                    saida.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse resposta;
            try
            {
                resposta = (HttpWebResponse)pedido.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                resposta = (HttpWebResponse)ex.Response;
            }
            using (resposta)
            using (var leitor = new StreamReader(resposta.GetResponseStream(), codificacao ?? Encoding.UTF8))
                return (resposta.StatusCode, leitor.ReadToEnd());
        }

        /// <summary>
        /// The answer of a route that succeeds, read from JSON.
        /// </summary>
        public static T Json<T>(string rota, object pedido = null)
        {
            var (status, texto) = Chama(rota, pedido == null ? null : JsonConvert.SerializeObject(pedido));
            Assert.True(status == HttpStatusCode.OK, texto);
            return JsonConvert.DeserializeObject<T>(texto);
        }

        /// <summary>
        /// The data of an envelope (ApiResponseDTO) that succeeds.
        /// </summary>
        public static T Dados<T>(string rota)
        {
            var resposta = Json<DataTransfer.DTO.ApiResponseDTO>(rota);
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// The lines of a CSV answer (UTF-8 or windows-1252), each split at ';'.
        /// </summary>
        public static List<string[]> Csv(string rota, bool windows1252 = false)
        {
            var (status, texto) = Chama(rota, codificacao: windows1252 ? Encoding.GetEncoding(1252) : Encoding.UTF8);
            Assert.Equal(HttpStatusCode.OK, status);
            return texto.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(';')).ToList();
        }
    }

    [CollectionDefinition("IntegracaoAPI", DisableParallelization = true)]
    public class IntegracaoAPICollection : ICollectionFixture<BancoDeIntegracaoFixture>
    {
    }
}
