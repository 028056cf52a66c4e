using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using DataTransfer.DTO;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// VeldeVik.exe installed in a folder of its own (the build's files, VeldeVik.exe.config with the
    /// hosts on a free port, a SelleZa.xml naming the database TESTE_HOST) and run by mono-service,
    /// which calls Main, takes the service from ServiceBase.Run and calls its OnStart; a SIGTERM calls
    /// OnStop. The service runs in a process of its own: under Mono an AppDomain of the tests' process
    /// never accepts connections once the process has used asynchronous sockets (as the test runner has).
    /// </summary>
    public class ServicoTests
    {
        private static Process inicia(string pasta)
        {
            File.Delete(Path.Combine(pasta, "selleZa.log"));
            // A stop that Mono's ServiceHost.Abort race ends after OnStop leaves mono-service's lock
            // file behind (README), and mono-service then refuses to start.
            File.Delete(Path.Combine(pasta, "VeldeVik.lock"));
            var inicio = new ProcessStartInfo("mono-service", "--no-daemon -d:" + pasta + " -l:" + Path.Combine(pasta, "VeldeVik.lock") + " VeldeVik.exe")
            {
                UseShellExecute = false
            };
            // As the README's start command: each of the 44 hosts keeps a pool thread waiting, and
            // Mono's pool grows so slowly past them that the first request waits over a minute; the
            // culture the code is written for, pt-BR, comes from LANG.
            inicio.EnvironmentVariables["MONO_THREADS_PER_CPU"] = "50";
            inicio.EnvironmentVariables["LANG"] = "pt_BR.UTF-8";
            var servico = Process.Start(inicio);
            var relogio = Stopwatch.StartNew();
            string log = Path.Combine(pasta, "selleZa.log");
            while (!File.Exists(log) || !File.ReadAllText(log).Contains("Serviço iniciado."))
            {
                Assert.False(servico.HasExited, "mono-service terminou.");
                Assert.True(relogio.Elapsed < TimeSpan.FromSeconds(60), "O serviço não iniciou.");
                Thread.Sleep(200);
            }
            Assert.Contains("Hosts Ok.", File.ReadAllText(log));
            return servico;
        }

        /// <summary>
        /// kill's SIGTERM, which mono-service turns into OnStop.
        /// </summary>
        private static void para(Process servico)
        {
            Process.Start("kill", servico.Id.ToString()).WaitForExit();
            Assert.True(servico.WaitForExit(30000), "O serviço não parou.");
        }

        /// <summary>
        /// Each request on a connection of its own (Connection: close): while Mono's pool is still giving the
        /// hosts' listener loops their threads, a request on a kept-alive connection can wait past the
        /// listener's 15-second keep-alive timeout, whose callback then closes the connection unanswered (README).
        /// </summary>
        private static ApiResponseDTO get(string endereco)
        {
            var pedido = (HttpWebRequest)WebRequest.Create(endereco);
            pedido.KeepAlive = false;
            using (var resposta = pedido.GetResponse())
            using (var leitor = new StreamReader(resposta.GetResponseStream()))
                return JsonConvert.DeserializeObject<ApiResponseDTO>(leitor.ReadToEnd());
        }

        [Fact]
        public void ServicoIniciadoPeloMonoServiceAtendeSoapERestEGuardaAsSessoes()
        {
            string origem = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(origem, "Servico");
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);
            Directory.CreateDirectory(pasta);
            foreach (string arquivo in Directory.GetFiles(origem))
                if (arquivo.EndsWith(".dll") || arquivo.EndsWith(".exe"))
                    File.Copy(arquivo, Path.Combine(pasta, Path.GetFileName(arquivo)));
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            int porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            File.WriteAllText(Path.Combine(pasta, "VeldeVik.exe.config"),
                              File.ReadAllText(Path.Combine(origem, "VeldeVik.exe.config")).Replace("localhost:8090/", "localhost:" + porta + "/"));
            File.WriteAllText(Path.Combine(pasta, "SelleZa.xml"), "<SelleZa><DatabaseName value=\"TESTE_HOST\" /><CaminhoArquivosNFe value=\"NFe\" /></SelleZa>");
            // The host name of the base addresses: Mono's listener leaves a request for another
            // name (127.0.0.1) unanswered.
            string endereco = "http://localhost:" + porta + "/ws/v1/";
            var credenciais = new CredenciaisDeUsuario { NomeDoBancoDeDados = "TESTE_HOST", NomeDoUsuario = "ADMINISTRADOR", SenhaDoUsuario = "ADMIN", NomeDoComputadorCliente = "ESTACAO-01" };

            var servico = inicia(pasta);
            string sessionId;
            try
            {
                // The schema check created the configured database with its administrator.
                Assert.True(File.Exists(Path.Combine(pasta, "Bancos", "TESTE_HOST.sqlite")));

                // basicHttpBinding without keep-alive, as get() above.
                var soap = new CustomBinding(new BasicHttpBinding());
                soap.Elements.Find<HttpTransportBindingElement>().KeepAliveEnabled = false;
                var fabrica = new ChannelFactory<IAutenticacaoService>(soap, new EndpointAddress(endereco + "AutenticacaoService.svc"));
                try
                {
                    var cliente = fabrica.CreateChannel();
                    sessionId = cliente.Autentica(credenciais, false).SessionId;
                    credenciais.SenhaDoUsuario = "admin";
                    Assert.Equal("Acesso negado!", Assert.ThrowsAny<FaultException>(() => cliente.Autentica(credenciais, false)).Message);
                }
                finally
                {
                    fabrica.Abort();
                }
                var packings = get(endereco + "PackingAPIService.svc/PackingHouses/" + sessionId);
                Assert.True(packings.IsSucesso, packings.Mensagem);
                Assert.Equal("[]", packings.Dados);
                Assert.True(get(endereco + "VendasAPIService.svc/FretesDeVendas/" + sessionId + "/true/false").IsSucesso);

                para(servico);
                Assert.Contains(sessionId, File.ReadAllText(Path.Combine(pasta, "Sessoes.xml")));

                // Started again, the service reads the saved session back.
                servico = inicia(pasta);
                Assert.True(get(endereco + "PackingAPIService.svc/PackingHouses/" + sessionId).IsSucesso);
                para(servico);
            }
            finally
            {
                if (!servico.HasExited)
                    servico.Kill();
            }
        }
    }
}
