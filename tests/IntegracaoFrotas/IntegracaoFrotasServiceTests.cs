/*
 * Integration tests for the fleet REST service, run over real HTTP against a host on a loopback
 * port. The fixture builds its data once for the class: a token, two companies that both have an
 * order numbered OS-15, each with its own file, and an incoming invoice for the first company.
 * Every test only reads that data, so the tests can run in any order. Calls go through get, which
 * returns the status, content type and body even for error statuses. json then checks for a 200
 * with a JSON body before deserializing, and falha checks that a call is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.DTO.IntegracaoFrotas;
using DataTransfer.Proxy.FrotasAPI;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.IntegracaoFrotas
{
    /// <summary>
    /// A fresh TESTE_FROTAS_API database with the fleet system's token, a company, one of its fleet
    /// service orders (an item with two time entries and a file) and an incoming invoice; the
    /// service opened on a free local port with the REST binding, as the host opens it.
    /// </summary>
    public class IntegracaoFrotasFixture : IDisposable
    {
        public const string Banco = "TESTE_FROTAS_API";
        /// <summary>
        /// The only token the fixture stores. Any other value in the first route segment is
        /// refused; the test expects a 500 for OUTRO.
        /// </summary>
        public const string Token = "TOKEN-DO-SISTEMA-DE-FROTAS";
        /// <summary>
        /// The first company's number without punctuation, while the entity stores it with dots,
        /// slash and dash. The tests expect the routes to find the company from this digits-only
        /// form.
        /// </summary>
        public const string Cnpj = "11222333000181";
        /// <summary>
        /// Ids read back from the entities after their batch is submitted. The tests compare them
        /// with the ids in the returned DTOs.
        /// </summary>
        public readonly int Ordem, Arquivo, Nota;
        public readonly string Endereco;
        private readonly WebServiceHost host;

        public IntegracaoFrotasFixture()
        {
            // Makes relative paths resolve against the test output folder rather than the folder
            // the runner started in.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Deletes every file whose name starts with the database name, so each run starts
            // without the previous run's data.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            try
            {
                // Opens a unit of work on the test database without a login session. The finally
                // block always calls FinalizeWork, even when an insert throws.
                WorkingUnit.InitWithoutSession(Banco);
                var db = WorkingUnit.GetDb();
                // Queues each row in the table of its runtime type and submits them together. The
                // batches follow the foreign keys: each later batch reads Id values that the
                // previous SubmitChanges filled in, such as empresa.Id for the order.
                Action<BasicEntity[]> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                };
                var empresa = new EmpresaEntity { Nome = "TRANSPORTADORA RIO", CnpjCpf = "11.222.333/0001-81", Ativa = true };
                var outra = new EmpresaEntity { Nome = "OUTRA", CnpjCpf = "99.888.777/0001-66", Ativa = true };
                var fornecedor = new ClienteFornecedorEntity { Nome = "OFICINA DIESEL", Cnpj = "44555666000177", Ativo = true };
                grava(new BasicEntity[] { new TokenDeAutenticacaoEntity { Token = Token }, empresa, outra, fornecedor });
                var ordem = new OrdemDeServicoFrotasEntity { IdEmpresa = empresa.Id, Numero = "OS-15", DataDeAbertura = new DateTime(2025, 6, 3), Descricao = "REVISÃO CAMINHÃO 12", Situacao = "Faturada" };
                // Same order number under the other company. Lookups by number must also filter by
                // company, or the file listing would return two files.
                var alheia = new OrdemDeServicoFrotasEntity { IdEmpresa = outra.Id, Numero = "OS-15", DataDeAbertura = new DateTime(2025, 6, 3) };
                // The only invoice in the database, with net value 950. The invoice test reads it
                // back through the first company and finds none for the second company.
                var nota = new NotaFiscalDeFornecedorEntity { NumeroNotaFiscal = 881, SerieNotaFiscal = "1", DataDeEmissao = new DateTime(2025, 6, 4), DataDeEntrada = new DateTime(2025, 6, 5),
                                                              IdEmpresa = empresa.Id, IdFornecedor = fornecedor.Id, IdTipoDeEntrada = 1, ValorLiquido = 950m, ValorTotalDosProdutos = 950m,
                                                              ChaveDeAcesso = "35250644555666000177550010000008811000008810" };
                grava(new BasicEntity[] { ordem, alheia, nota });
                var item = new ItemDeOrdemDeServicoFrotasEntity { IdOrdemDeServico = ordem.Id, Tarefa = "TROCA DE ÓLEO", Proximidade = "10000 KM" };
                grava(new BasicEntity[] { item, new ItemDeNotaFiscalDeFornecedorEntity { IdNota = nota.Id, IdItem = 1, Quantidade = 1, ValorLiquido = 950m } });
                var arquivo = new ArquivoEntity { Nome = "laudo", Extensao = ".pdf", Origem = "OrdemDeServicoFrotas", IdOrigem = ordem.Id, DataEHora = new DateTime(2025, 6, 3, 10, 0, 0),
                                                  Conteudo = Encoding.ASCII.GetBytes("%PDF-laudo") };
                // The second company's file and two time entries for the item. The first entry has
                // a start and an end; the second, inserted after it, starts an hour earlier and
                // has no end.
                grava(new BasicEntity[] { arquivo,
                    new ArquivoEntity { Nome = "alheio", Extensao = ".pdf", Origem = "OrdemDeServicoFrotas", IdOrigem = alheia.Id, DataEHora = DateTime.Now, Conteudo = new byte[1] },
                    new ApontamentoDeTempoDeOrdemDeServicoFrotasEntity { IdItemDeOrdemDeServico = item.Id, DataEHoraInicio = new DateTime(2025, 6, 3, 8, 0, 0), DataEHoraTermino = new DateTime(2025, 6, 3, 9, 30, 0) },
                    new ApontamentoDeTempoDeOrdemDeServicoFrotasEntity { IdItemDeOrdemDeServico = item.Id, DataEHoraInicio = new DateTime(2025, 6, 3, 7, 0, 0) } });
                Ordem = ordem.Id; Arquivo = arquivo.Id; Nota = nota.Id;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }

            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the service host can take that port.
            var ouvinte = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            int porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            Endereco = "http://127.0.0.1:" + porta + "/ws/v1/IntegracaoFrotasService.svc";
            host = new WebServiceHost(typeof(IntegracaoFrotasService), new Uri(Endereco));
            // WebHttpBehavior maps the contract's URI templates onto these GET routes; without it
            // the routes below would not resolve.
            host.AddServiceEndpoint(typeof(IIntegracaoFrotasService), new WebHttpBinding(), "").Behaviors.Add(new WebHttpBehavior());
            // Mono's ServiceHost.Open leaves an ambient transaction on the thread that opens it.
            var abertura = new System.Threading.Thread(() => host.Open());
            // Join blocks until Open returns, so the constructor ends only once the host is
            // listening. The test threads never run on the thread that opened it.
            abertura.Start();
            abertura.Join();
        }

        public void Dispose()
        {
            // Abort closes the host at once without waiting for calls in progress. The database
            // files stay on disk until the next constructor deletes them.
            host.Abort();
        }
    }

    public class IntegracaoFrotasServiceTests : IClassFixture<IntegracaoFrotasFixture>
    {
        private readonly IntegracaoFrotasFixture frotas;

        public IntegracaoFrotasServiceTests(IntegracaoFrotasFixture frotas)
        {
            this.frotas = frotas;
        }

        /// <summary>
        /// GET of the route; the status, the content type and the body.
        /// </summary>
        private (HttpStatusCode, string, byte[]) get(string rota)
        {
            // A non-2xx status makes GetResponse throw a WebException that still carries the
            // response; the filter takes that response. Failures with no response, such as a
            // refused connection, still propagate.
            var pedido = (HttpWebRequest)WebRequest.Create(frotas.Endereco + rota);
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
            using (var corpo = new MemoryStream())
            {
                // The body is copied out before the using blocks dispose the response.
                resposta.GetResponseStream().CopyTo(corpo);
                return (resposta.StatusCode, resposta.ContentType, corpo.ToArray());
            }
        }

        private T json<T>(string rota)
        {
            var (status, tipo, corpo) = get(rota);
            // Passing the body as the message makes a server error show its text in the failed
            // assertion.
            Assert.True(status == HttpStatusCode.OK, Encoding.UTF8.GetString(corpo));
            Assert.StartsWith("application/json", tipo);
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(corpo));
        }

        /// <summary>
        /// The status of a refused call. Mono's System.ServiceModel.Web lacks WebFaultException,
        /// so there every refusal is a 500 without its message (a 400 for bad dates elsewhere).
        /// </summary>
        private HttpStatusCode falha(string rota)
        {
            var (status, _, _) = get(rota);
            // Only checks that the call is refused. Callers assert the exact code where it is
            // expected to be 500.
            Assert.NotEqual(HttpStatusCode.OK, status);
            return status;
        }

        [Fact]
        public void ordens_de_servico_da_empresa_no_periodo_com_itens_e_apontamentos()
        {
            // A window that contains the order's opening day. The second company's OS-15 is not
            // returned, because the route's company filters it out.
            var ordens = json<List<OrdemDeServicoDTO>>($"/OrdensDeServicos/{IntegracaoFrotasFixture.Token}/{IntegracaoFrotasFixture.Cnpj}/20250601/20250630");
            var ordem = Assert.Single(ordens);
            Assert.Equal((frotas.Ordem, "OS-15", "Faturada"), (ordem.Id, ordem.Numero, ordem.Situacao));
            var item = Assert.Single(ordem.Itens);
            Assert.Equal(("TROCA DE ÓLEO", "10000 KM"), (item.Tarefa, item.Proximidade));
            // The expected sequence is the reverse of insertion order. The open entry, which
            // starts at 7:00, comes before the one from 8:00 to 9:30.
            Assert.Equal(new[] { (DateTime?)null, new DateTime(2025, 6, 3, 9, 30, 0) }, item.ApontamentosDeTempo.Select(a => a.DataEHoraTermino));
            // This window starts the day after the order opened, so the order falls outside it and
            // the list is empty rather than refused.
            Assert.Empty(json<List<OrdemDeServicoDTO>>($"/OrdensDeServicos/{IntegracaoFrotasFixture.Token}/{IntegracaoFrotasFixture.Cnpj}/20250604/20250630"));

            Assert.Equal(HttpStatusCode.InternalServerError, falha($"/OrdensDeServicos/OUTRO/{IntegracaoFrotasFixture.Cnpj}/20250601/20250630"));
            // The start date is not in the yyyyMMdd form the other routes use. Only a refusal is
            // asserted, because its status differs by platform.
            falha($"/OrdensDeServicos/{IntegracaoFrotasFixture.Token}/{IntegracaoFrotasFixture.Cnpj}/01-06-2025/20250630");
            // An unknown company is refused with a 500, unlike a known company with no data, which
            // gets an empty list.
            Assert.Equal(HttpStatusCode.InternalServerError, falha($"/OrdensDeServicos/{IntegracaoFrotasFixture.Token}/00000000000000/20250601/20250630"));
        }

        [Fact]
        public void notas_fiscais_de_entrada_da_empresa_no_periodo()
        {
            // WCF writes the dictionary of locations as a list of key/value pairs; the notes are read.
            Func<string, List<NotasFiscaisDeEntradaDTO.Nota>> notas = cnpj => json<Newtonsoft.Json.Linq.JObject>(
                $"/NotasFiscaisDeEntrada/{IntegracaoFrotasFixture.Token}/{cnpj}/20250601/20250630")["Notas"].ToObject<List<NotasFiscaisDeEntradaDTO.Nota>>();
            // notas reads only the Notas property of the returned object as a list. The other
            // properties of the DTO are ignored.
            var nota = Assert.Single(notas(IntegracaoFrotasFixture.Cnpj));
            Assert.Equal((frotas.Nota, 881, 950m), (nota.Id, nota.NumeroNotaFiscal, nota.ValorLiquido));
            // The second company exists but has no invoices, so the result is an empty list and
            // not a refusal.
            Assert.Empty(notas("99888777000166"));
        }

        [Fact]
        public void arquivos_da_os_da_empresa_listados_e_baixados()
        {
            // OS-15 exists under both companies, yet only the first company's file comes back.
            var arquivo = Assert.Single(json<List<ArquivoDeOrdemDeServicoFrotasDTO>>($"/ArquivosDeOS/{IntegracaoFrotasFixture.Token}/{IntegracaoFrotasFixture.Cnpj}/OS-15"));
            Assert.Equal((frotas.Arquivo, "laudo", ".pdf"), (arquivo.Id, arquivo.Nome, arquivo.Extensao));
            // An order number with no match gives an empty list, not an error.
            Assert.Empty(json<List<ArquivoDeOrdemDeServicoFrotasDTO>>($"/ArquivosDeOS/{IntegracaoFrotasFixture.Token}/{IntegracaoFrotasFixture.Cnpj}/OS-16"));

            var (status, tipo, conteudo) = get($"/ArquivoDeOS/{IntegracaoFrotasFixture.Token}/{frotas.Arquivo}");
            // The download returns the stored bytes as the body, with the content type the test
            // expects for a .pdf file.
            Assert.Equal((HttpStatusCode.OK, "application/pdf", "%PDF-laudo"), (status, tipo, Encoding.ASCII.GetString(conteudo)));
            // An unknown file id is refused with a 500.
            Assert.Equal(HttpStatusCode.InternalServerError, falha($"/ArquivoDeOS/{IntegracaoFrotasFixture.Token}/999"));
        }
    }
}
