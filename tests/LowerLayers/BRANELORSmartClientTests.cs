/*
 * Tests of the fill-up client against a separate HTTP server process. The constructor starts the
 * server under mono for each test, with a free loopback port, the token and a JSON queue file. It
 * waits for the server's first output line before any call. Each test gets its own process and
 * queue file, and Dispose kills the process and deletes the file, so changes to the queue never
 * reach another test. The tests cover reading the pending fill-ups, sending a status, putting a
 * fill-up back in the queue, and the errors for an unknown id or a wrong token.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BRANELORSmartClient;
using Xunit;

namespace Tests.LowerLayers
{
    /// <summary>
    /// The client against the BRANELORSmart stand-in (stubs/BRANELORSmart), started as its own
    /// process on a free port of 127.0.0.1 with a queue of three fill-ups. The client asks for the
    /// fill-ups from 01/08/2026 00:01, so the first one (31/07) is never served.
    /// </summary>
    [Collection("RestSharp")]
    public class BRANELORSmartClientTests : IDisposable
    {
        /// <summary>
        /// Must match the token passed to the server. Calls with any other token get a 401.
        /// </summary>
        const string Token = "token-de-teste";
        /// <summary>
        /// Three queued fill-ups. Only the middle one has a vehicle, and the volumes are strings.
        /// </summary>
        const string Fila = @"{""abastecimentos"":[
            {""id"":""10"",""data_inicio"":""31/07/2026"",""hora_inicio"":""23:50"",""volume"":""40.5""},
            {""id"":""11"",""data_inicio"":""01/08/2026"",""hora_inicio"":""07:15"",""volume"":""60"",""veiculo"":{""id"":""3"",""placa"":""ABC1D23""}},
            {""id"":""12"",""data_inicio"":""02/08/2026"",""hora_inicio"":""10:00"",""volume"":""12.25""}]}";

        /// <summary>
        /// A fresh temporary file per test instance, deleted in Dispose.
        /// </summary>
        readonly string arquivo = Path.GetTempFileName();
        readonly Process servidor;
        readonly string endereco;
        readonly BRANELORSmartClient.BRANELORSmartClient cliente = new BRANELORSmartClient.BRANELORSmartClient();

        public BRANELORSmartClientTests()
        {
            File.WriteAllText(arquivo, Fila);
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            var porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();

            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BRANELORSmartStandIn.exe");
            // Arguments are the executable, port, token and queue file, in that order; the paths
            // are quoted in case they contain spaces. UseShellExecute must be false to redirect
            // standard output.
            servidor = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} \"{3}\"", exe, porta, Token, arquivo))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The stand-in writes its first line once it is listening.
            Assert.StartsWith("BRANELORSmart stand-in", servidor.StandardOutput.ReadLine());
            endereco = "http://127.0.0.1:" + porta + "/";
        }

        public void Dispose()
        {
            // WaitForExit makes sure the process has ended before the queue file is deleted.
            servidor.Kill();
            servidor.WaitForExit();
            File.Delete(arquivo);
        }

        string[] pendentes()
        {
            // Ids the server currently serves as pending, in the order it returns them.
            return cliente.ImportaAbastecimentos(endereco, Token).Abastecimentos.Select(a => a.Id).ToArray();
        }

        static AbastecimentosPayloadDTO payload(string id, string status)
        {
            return new AbastecimentosPayloadDTO
            {
                Abastecimentos = new[] { new AbastecimentoStatusDTO { Id = id, Status = status } }.ToList()
            };
        }

        [Fact]
        public void ImportaAbastecimentosTrazOsPendentesDesdeODiaDaIntegracao()
        {
            var resposta = cliente.ImportaAbastecimentos(endereco, Token);

            Assert.Equal("001", resposta.Status.Codigo);
            // Id 10 is missing because its start is before the client's cutoff.
            Assert.Equal(new[] { "11", "12" }, resposta.Abastecimentos.Select(a => a.Id));
            Assert.Equal("ABC1D23", resposta.Abastecimentos[0].Veiculo.Placa);
            // The volume keeps its text form from the queue.
            Assert.Equal("12.25", resposta.Abastecimentos[1].Volume);
        }

        [Fact]
        public void EnviaStatusTiraDaFilaOProcessado()
        {
            Assert.True(cliente.EnviaStatus(endereco, Token, payload("11", StatusAbastecimento.Sucesso)));

            // After a success status, fill-up 11 is no longer served.
            Assert.Equal(new[] { "12" }, pendentes());
        }

        [Fact]
        public void RemoveAbastecimentoDaFilaDevolveOAbastecimentoComoPendente()
        {
            cliente.EnviaStatus(endereco, Token, payload("12", StatusAbastecimento.Erro));
            // An error status also takes the fill-up off the pending list.
            Assert.Equal(new[] { "11" }, pendentes());

            cliente.RemoveAbastecimentoDaFila(endereco, Token, "12", "Lançamento excluído");

            // Removing it from the queue with a reason makes it pending again, listed after 11.
            Assert.Equal(new[] { "11", "12" }, pendentes());
        }

        [Fact]
        public void RemoveAbastecimentoDaFilaRecusadoLancaOCodigoDoServidor()
        {
            var desconhecido = Assert.Throws<Exception>(() => cliente.RemoveAbastecimentoDaFila(endereco, Token, "99", "x"));
            // The client throws a plain Exception whose message carries the server's code and
            // text.
            Assert.Equal("BRANELORSmart: 002 - Abastecimento não encontrado: 99", desconhecido.Message);

            var semToken = Assert.Throws<Exception>(() => cliente.RemoveAbastecimentoDaFila(endereco, "outro", "11", "x"));
            Assert.StartsWith("BRANELORSmart: 401", semToken.Message);
            // With a wrong token, EnviaStatus returns false instead of throwing, and the queue
            // stays unchanged.
            Assert.False(cliente.EnviaStatus(endereco, "outro", payload("11", StatusAbastecimento.Sucesso)));
            Assert.Equal(new[] { "11", "12" }, pendentes());
        }
    }
}
