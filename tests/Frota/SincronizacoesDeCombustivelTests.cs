/*
 * Runs the Nuntec and BRANELORSmart fuel syncs end to end through FrotaAPIService. Each test
 * writes a data file and starts the matching server executable under mono on a free loopback port.
 * It then saves integration parameters pointing at that server, calls the sync, and checks stock
 * movements, accounting entries, event logs and the stored checkpoint. The server process and its
 * data file sit in fields so that Dispose can stop and delete them after each test; between syncs
 * the tests rewrite the same file and expect the server to answer with the new contents. The
 * helpers corpo, dados and erro are not defined here and come in through the static import of
 * FrotaAPIServiceTests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DataAccess.Entity;
using DataTransfer.DTO;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;
using static Tests.Frota.FrotaAPIServiceTests;

namespace Tests.Frota
{
    /// <summary>
    /// The fuel syncs through FrotaAPIService, as the host calls them (Nuntec, BRANELORSmart),
    /// against their stand-ins (stubs/Nuntec, stubs/BRANELORSmart) started as processes on free
    /// ports of 127.0.0.1; the integration parameters point the code at them. They use RestSharp,
    /// so they run in the collection "RestSharp", last.
    /// </summary>
    [Collection("RestSharp")]
    public class SincronizacoesDeCombustivelTests : IClassFixture<BancoDeFrotaAPIFixture>, IDisposable
    {
        /// <summary>
        /// One instance is shared by both tests of this class through IClassFixture. It supplies
        /// the session, the consumption account and the cost centre, and it creates the tanks.
        /// </summary>
        private readonly BancoDeFrotaAPIFixture banco;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// service object.
        /// </summary>
        private readonly FrotaAPIService servico = new FrotaAPIService();
        /// <summary>
        /// Set only by inicia. It stays null in a test that never starts a server, which is why
        /// Dispose checks it.
        /// </summary>
        private Process servidor;
        /// <summary>
        /// Path of the temporary data file that the started server reads. The tests overwrite it
        /// between syncs to change what the server answers.
        /// </summary>
        private string arquivo;

        public SincronizacoesDeCombustivelTests(BancoDeFrotaAPIFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Runs after each test. It kills the server and waits for it to exit before deleting the
        /// data file it was given.
        /// </summary>
        public void Dispose()
        {
            if (servidor != null)
            {
                servidor.Kill();
                servidor.WaitForExit();
            }
            if (arquivo != null)
                File.Delete(arquivo);
        }

        /// <summary>
        /// Starts the stand-in with the data file on a free port; answers its address.
        /// </summary>
        private string inicia(string exe, string dados, params string[] argumentos)
        {
            arquivo = Path.GetTempFileName();
            File.WriteAllText(arquivo, dados);
            // Binding to port 0 makes the OS choose a free port. The listener is stopped at once
            // so that the server process can bind that port number.
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            var porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            // The arguments are the quoted executable path, the port, the extra arguments
            // (credentials or a token) joined by spaces, and the quoted data file. Redirecting
            // standard output lets the tests read the server's lines; the BRANELORSmart test reads
            // one more line for each status it reports.
            servidor = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} \"{3}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), porta, string.Join(" ", argumentos), arquivo))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The stand-in writes its first line once it is listening.
            Assert.Contains("stand-in", servidor.StandardOutput.ReadLine());
            // The trailing slash is part of the address. This exact string is saved as
            // EnderecoDoServidor and compared after the parameters are read back.
            return "http://127.0.0.1:" + porta + "/";
        }

        /// <summary>
        /// Builds one XML fueling element. start-at defaults to the creation time, so the two
        /// differ only when iniciado is passed. The amount is formatted with the invariant culture
        /// so that 30.5 is written as "30.5" whatever the thread culture.
        /// </summary>
        private static string fueling(int id, string criado, string veiculo, string tanque, decimal litros, string iniciado = null) =>
            $"<fueling><id>{id}</id><created-at>{criado}</created-at><start-at>{iniciado ?? criado}</start-at><vehicle-code>{veiculo}</vehicle-code>" +
            $"<reservoir-name>{tanque}</reservoir-name><product-name>DIESEL S10</product-name><pointing><amount>{litros.ToString(System.Globalization.CultureInfo.InvariantCulture)}</amount></pointing></fueling>";

        /// <summary>
        /// Counts the stored fueling rows of one tank through the fixture's own unit rather than
        /// the service, so it sees only what the syncs committed.
        /// </summary>
        private int abastecimentos(int tanque) => BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<AbastecimentoDeCombustivelEntity>().Count(a => a.IdLocalDeArmazenagem == tanque));

        [Fact]
        public void sincronizacao_nuntec_traz_os_abastecimentos_desde_o_ultimo_e_registra_os_eventos()
        {
            // The name matches the reservoir-name carried by the fill-ups below.
            var tanque = banco.Tanque("TANQUE NUNTEC", 1000m, 6000m);
            // Fill-up 1 falls before the checkpoint saved below, 2 falls after it, and 3 has zero
            // litres. The trailing "frota" and "s3nha" are the credentials the server accepts.
            var endereco = inicia("NuntecStandIn.exe", "<fuelings>"
                + fueling(1, "2025-08-19T23:00:00", "T01", "TANQUE NUNTEC", 30m)
                + fueling(2, "2025-08-20T10:15:00", "T01", "TANQUE NUNTEC", 80m)
                + fueling(3, "2025-08-20T11:00:00", "T01", "TANQUE NUNTEC", 0m)
                + "</fuelings>", "frota", "s3nha");

            // Kept in a variable and saved again later, first with an earlier checkpoint and then
            // with a wrong password.
            var parametros = new ParametrosDeIntegracaoNuntecDTO
            {
                IsIntegracaoAtiva = true, EnderecoDoServidor = endereco, NomeDoUsuario = "frota", Senha = "s3nha",
                IdContaContabilConsumo = banco.Consumo, IdCentroDeCustosConsumo = banco.CentroDeCusto, DataEHoraDoUltimoAbastecimento = new DateTime(2025, 8, 20, 0, 0, 0)
            };
            Assert.True(servico.SalvaParametrosDeIntegracaoNuntec(banco.Sessao, corpo(parametros)).IsSucesso);
            Assert.Equal(endereco, dados<ParametrosDeIntegracaoNuntecDTO>(servico.ConsultaParametrosDeIntegracaoNuntec(banco.Sessao)).EnderecoDoServidor);

            // After 20/08 00:00: fill-up 2 only (3 has no amount).
            Assert.True(servico.SincronizaNuntec(banco.Sessao, corpo(null)).IsSucesso);
            // Exactly one outgoing movement must exist, which shows that fill-ups 1 and 3 were
            // skipped.
            var saida = banco.Movimentos(tanque).Single(m => m.Natureza == "SAIDA");
            // 480 is 80 litres × 6, the ratio 6000/1000 of the values given to Tanque.
            // DataReferencia is the fill-up's day without its time.
            Assert.Equal((80m, 480m, new DateTime(2025, 8, 20)), (saida.Quantidade, saida.Valor, saida.DataReferencia));
            var lancamento = banco.Lancamentos("MovimentoDeEstoque", saida.Id).Single();
            // The movement's accounting entry debits the consumption account from the parameters
            // by the movement value, on the parameters' cost centre.
            Assert.Equal((banco.Consumo, (decimal?)480m, (int?)banco.CentroDeCusto), (lancamento.Partidas[0].Conta, lancamento.Partidas[0].Debito, lancamento.Partidas[0].CentroDeCusto));
            // The checkpoint advances to the creation time of fill-up 2, the latest one imported.
            Assert.Equal(new DateTime(2025, 8, 20, 10, 15, 0), dados<ParametrosDeIntegracaoNuntecDTO>(servico.ConsultaParametrosDeIntegracaoNuntec(banco.Sessao)).DataEHoraDoUltimoAbastecimento);

            // The next run starts after the checkpoint and brings nothing new.
            Assert.True(servico.SincronizaNuntec(banco.Sessao, corpo(null)).IsSucesso);
            // Still one row, so fill-up 2 was not imported a second time.
            Assert.Equal(1, abastecimentos(tanque));

            var hoje = DateTime.Today;
            // Takes the last day of the event tree. The check below shows that events are filed
            // under the day of the run, not the day of the fill-up.
            var dia = dados<ArvoreDeEventosNuntecDTO>(servico.ListaArvoreDeEventosNuntec(banco.Sessao)).Anos.Last().Meses.Last().Dias.Last();
            Assert.Equal((hoje.Year, hoje.Month, hoje.Day), (dia.Ano, dia.Mes, dia.Dia));
            // Two syncs so far give two events. The first stores the XML it received, and the
            // second, which imported nothing, stores "Sem dados".
            var eventos = dados<EventoNuntecDTO[]>(servico.ListaEventosNuntec(banco.Sessao, hoje.ToString("dd/MM/yyyy")));
            Assert.Equal(2, eventos.Length);
            Assert.Contains("<vehicle-code>T01</vehicle-code>", dados<EventoNuntecDTO>(servico.ConsultaEventoNuntec(banco.Sessao, eventos[0].Id.ToString())).Dados);
            Assert.Equal("Sem dados", dados<EventoNuntecDTO>(servico.ConsultaEventoNuntec(banco.Sessao, eventos[1].Id.ToString())).Dados);

            // One created later in the checkpoint's minute comes in, and so does one started before
            // the checkpoint but created after it; the checkpoint moves to the latter's creation, so
            // the next run brings neither again.
            File.WriteAllText(arquivo, "<fuelings>" + fueling(2, "2025-08-20T10:15:00", "T01", "TANQUE NUNTEC", 80m)
                + fueling(4, "2025-08-20T10:15:40", "T01", "TANQUE NUNTEC", 5m)
                + fueling(5, "2025-08-20T12:00:00", "T01", "TANQUE NUNTEC", 7m, "2025-08-20T09:00:00") + "</fuelings>");
            // The file still holds fill-up 2, which is not imported again: the count goes from 1
            // to 3 because of fill-ups 4 and 5 only.
            Assert.True(servico.SincronizaNuntec(banco.Sessao, corpo(null)).IsSucesso);
            Assert.Equal(3, abastecimentos(tanque));
            // Fill-up 5 started at 09:00 but was created at 12:00, and the checkpoint follows the
            // creation time.
            Assert.Equal(new DateTime(2025, 8, 20, 12, 0, 0), dados<ParametrosDeIntegracaoNuntecDTO>(servico.ConsultaParametrosDeIntegracaoNuntec(banco.Sessao)).DataEHoraDoUltimoAbastecimento);
            Assert.True(servico.SincronizaNuntec(banco.Sessao, corpo(null)).IsSucesso);
            Assert.Equal(3, abastecimentos(tanque));

            // A fill-up that matches no vehicle undoes the run: only the error is logged and the
            // checkpoint stays.
            parametros.DataEHoraDoUltimoAbastecimento = new DateTime(2025, 8, 19, 0, 0, 0);
            File.WriteAllText(arquivo, "<fuelings>" + fueling(1, "2025-08-19T23:00:00", "X99", "TANQUE NUNTEC", 30m) + "</fuelings>");
            // Saving moves the checkpoint back to 19/08 00:00, so fill-up 1 (23:00 that day) falls
            // after it.
            Assert.True(servico.SalvaParametrosDeIntegracaoNuntec(banco.Sessao, corpo(parametros)).IsSucesso);
            // The sync still answers success. The failure shows up only in the event it logs.
            Assert.True(servico.SincronizaNuntec(banco.Sessao, corpo(null)).IsSucesso);
            Assert.Equal(3, abastecimentos(tanque));
            // The last event of today is this failed run.
            var erro = dados<EventoNuntecDTO[]>(servico.ListaEventosNuntec(banco.Sessao, hoje.ToString("dd/MM/yyyy"))).Last();
            Assert.True(erro.IsPossuiExcecoes);
            Assert.Equal("Veículo de código X99 não encontrado!", dados<EventoNuntecDTO>(servico.ConsultaEventoNuntec(banco.Sessao, erro.Id.ToString())).Excecoes);
            // The checkpoint keeps the saved 19/08 instead of moving to 23:00, so the run wrote
            // nothing.
            Assert.Equal(new DateTime(2025, 8, 19), dados<ParametrosDeIntegracaoNuntecDTO>(servico.ConsultaParametrosDeIntegracaoNuntec(banco.Sessao)).DataEHoraDoUltimoAbastecimento);

            // The server refuses other credentials, and the sync answers the failure.
            parametros.Senha = "errada";
            Assert.True(servico.SalvaParametrosDeIntegracaoNuntec(banco.Sessao, corpo(parametros)).IsSucesso);
            // A server rejection is reported as a failed response rather than a success with a
            // logged exception.
            Assert.False(servico.SincronizaNuntec(banco.Sessao, corpo(null)).IsSucesso);
        }

        [Fact]
        public void sincronizacao_branelorsmart_importa_os_pendentes_e_informa_a_situacao_de_cada_um()
        {
            var tanque = banco.Tanque("POSTO BRANELOR", 600m, 3000m, 2026);
            // Two pending fill-ups: 21 for vehicle T01, and 22 for Z00, which matches no vehicle.
            // "token-frota" is the token the server accepts.
            var endereco = inicia("BRANELORSmartStandIn.exe", @"{""abastecimentos"":[
                {""id"":""21"",""data_inicio"":""02/08/2026"",""hora_inicio"":""08:00"",""volume"":""30.5"",""veiculo"":{""codigo"":""T01""},""posto"":{""nome"":""POSTO BRANELOR""},""combustivel"":{""descricao"":""DIESEL S10""}},
                {""id"":""22"",""data_inicio"":""02/08/2026"",""hora_inicio"":""09:00"",""volume"":""10"",""veiculo"":{""codigo"":""Z00""},""posto"":{""nome"":""POSTO BRANELOR""},""combustivel"":{""descricao"":""DIESEL S10""}}]}", "token-frota");

            // Without parameters a manual sync is refused.
            Assert.Equal("Parâmetros de integração BRANELORSmart não configurados.", erro(servico.SincronizaBRANELORSmart(banco.Sessao, corpo(null))));
            // Saved only after the refused sync above, so that refusal ran without parameters.
            Assert.True(servico.SalvaParametrosDeIntegracaoBRANELORSmart(banco.Sessao, corpo(new ParametrosDeIntegracaoBRANELORSmartDTO { EnderecoDoServidor = endereco, Token = "token-frota" })).IsSucesso);
            Assert.Equal("token-frota", dados<ParametrosDeIntegracaoBRANELORSmartDTO>(servico.ConsultaParametrosDeIntegracaoBRANELORSmart(banco.Sessao)).Token);

            Assert.True(servico.SincronizaBRANELORSmart(banco.Sessao, corpo(null)).IsSucesso);
            // The server recorded each status with its reason (the stand-in writes a line for each).
            var registrados = new[] { servidor.StandardOutput.ReadLine(), servidor.StandardOutput.ReadLine() };
            Assert.Contains("abastecimento 21: SUCESSO ", registrados);
            Assert.Contains(registrados, l => l.StartsWith("abastecimento 22: ERRO Ve") && l.Contains("Z00"));
            var saida = banco.Movimentos(tanque).Single(m => m.Natureza == "SAIDA");
            // 152.5 is 30.5 × 5, the ratio 3000/600 given to Tanque. Only fill-up 21 produced a
            // movement.
            Assert.Equal((30.5m, 152.5m), (saida.Quantidade, saida.Valor));
            // Consumption account of the parameter, on the tractor's cost centre.
            Assert.Equal((banco.Consumo, (int?)banco.CentroDeCusto), banco.Lancamentos("MovimentoDeEstoque", saida.Id).Single().Partidas.Select(p => (p.Conta, p.CentroDeCusto)).First());

            // Events are listed by a dd/MM/yyyy string of the run day.
            var hoje = DateTime.Today.ToString("dd/MM/yyyy");
            // Exactly one event exists for today, so the refused sync at the start logged none.
            var evento = dados<EventoBRANELORSmartDTO[]>(servico.ListaEventosBRANELORSmart(banco.Sessao, hoje)).Single();
            // Two items were received: one succeeded and one raised an exception.
            Assert.Equal((2, 1, 1, true), (evento.NumeroDeItens, evento.NumeroDeSucessos, evento.NumeroDeExcecoes, evento.IsPossuiExcecoes));
            Assert.Equal("Abastecimento 22: Veículo de código Z00 não encontrado!", dados<EventoBRANELORSmartDTO>(servico.ConsultaEventoBRANELORSmart(banco.Sessao, evento.Id.ToString())).Excecoes.Trim());
            Assert.NotEmpty(dados<ArvoreDeEventosBRANELORSmartDTO>(servico.ListaArvoreDeEventosBRANELORSmart(banco.Sessao)).Anos);

            // Both were answered (SUCESSO, ERRO): the queue serves neither again.
            Assert.True(servico.SincronizaBRANELORSmart(banco.Sessao, corpo(null)).IsSucesso);
            // The second sync logs an event with zero items.
            Assert.Equal(0, dados<EventoBRANELORSmartDTO[]>(servico.ListaEventosBRANELORSmart(banco.Sessao, hoje)).Last().NumeroDeItens);

            // Put back in the queue by hand, 22 is served again (and refused again).
            Assert.Equal("Informe um ID de abastecimento numérico.", erro(servico.RemoveAbastecimentoDaFilaBRANELORSmart(banco.Sessao, corpo(new { IdAbastecimento = "22a" }))));
            // Returning an item to the queue requires a numeric id; "22a" was refused above. The
            // reason is sent on to the server.
            Assert.True(servico.RemoveAbastecimentoDaFilaBRANELORSmart(banco.Sessao, corpo(new { IdAbastecimento = "22", Motivo = "veículo cadastrado" })).IsSucesso);
            // The dot in the pattern matches the accented letter whatever encoding the server's
            // output uses.
            Assert.Matches("^abastecimento 22: PENDENTE ve.culo cadastrado$", servidor.StandardOutput.ReadLine());
            Assert.True(servico.SincronizaBRANELORSmart(banco.Sessao, corpo(null)).IsSucesso);
            var eventos = dados<EventoBRANELORSmartDTO[]>(servico.ListaEventosBRANELORSmart(banco.Sessao, hoje));
            // The manual removal logs its own event, the third of the day. The fourth is the sync
            // after it, which received only item 22.
            Assert.Equal(("remocaoManualDaFila", 1), (eventos[2].Origem, eventos[3].NumeroDeItens));
            // Item 22 was refused again, so the tank still has only the movement of fill-up 21.
            Assert.Equal(1, abastecimentos(tanque));
        }
    }
}
