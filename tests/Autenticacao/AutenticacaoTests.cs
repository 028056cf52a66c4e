/*
 * Tests the authentication service on a freshly recreated database, both by direct calls on an
 * AutenticacaoService instance and through a SOAP host opened in-process. The fixture deletes
 * leftover files of the database, lets CheckSchemas recreate it and seeds two users, and xUnit
 * builds it once for the whole collection, so all tests share one database and its accumulated
 * login records. Each database read or write opens a unit of work with WorkingUnit and closes it
 * with FinalizeWork in a finally block, so one failing step does not leave it open for the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using VeldeVik.services;
using Xunit;

namespace Tests.Autenticacao
{
    /// <summary>
    /// Recreates the database TESTE_AUTENTICACAO once per run (the schema script gives it the
    /// administrator ADMINISTRADOR / ADMIN) and adds an inactive user and an operator.
    /// </summary>
    public class BancoDeAutenticacaoFixture
    {
        public BancoDeAutenticacaoFixture()
        {
            // The base directory is also where the BancosDeTeste folder is looked up, so leftover
            // files of an earlier run are deleted before CheckSchemas runs.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_AUTENTICACAO*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            try
            {
                // Seeding needs no session, so the unit of work is bound to the database by name;
                // FinalizeWork in finally closes it even if SubmitChanges fails.
                WorkingUnit.InitWithoutSession(AutenticacaoTests.Banco);
                // Both users share the password SENHA and profile 1; only Ativo differs, which
                // lets a test tell an inactive-user refusal from a wrong-password refusal.
                WorkingUnit.GetDb().GetTable<UsuarioEntity>().InsertAllOnSubmit(new[]
                {
                    new UsuarioEntity { Nome = "INATIVO", Senha = "SENHA", IdPerfil = 1, Ativo = false },
                    new UsuarioEntity { Nome = "OPERADOR", Senha = "SENHA", IdPerfil = 1, Ativo = true }
                });
                WorkingUnit.GetDb().SubmitChanges();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }

    /// <summary>
    /// One fixture instance serves every test in the collection and the tests run one at a time,
    /// since they read and write the same database and session store.
    /// </summary>
    [CollectionDefinition("Autenticacao", DisableParallelization = true)]
    public class AutenticacaoCollection : ICollectionFixture<BancoDeAutenticacaoFixture>
    {
    }

    [Collection("Autenticacao")]
    public class AutenticacaoTests
    {
        public const string Banco = "TESTE_AUTENTICACAO";

        private static CredenciaisDeUsuario credenciais(string nome, string senha, string computador = "ESTACAO-01")
        {
            return new CredenciaisDeUsuario
            {
                NomeDoBancoDeDados = Banco,
                NomeDoUsuario = nome,
                SenhaDoUsuario = senha,
                NomeDoComputadorCliente = computador,
                EnderecoIpDoComputadorCliente = "10.0.0.7"
            };
        }

        private static List<TransacaoRealizadaEntity> recusas(string nomeDoUsuario)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                // Filtering on ESTACAO-01 leaves out the SOAP test's refused login, which comes
                // from ESTACAO-02, so the Assert.Single checks on ADMINISTRADOR hold whatever
                // order the tests run in. ToList runs the query before the finally block closes
                // the unit of work.
                return WorkingUnit.GetDb().GetTable<TransacaoRealizadaEntity>()
                                  .Where(t => t.Tela == "LOGIN" && t.NomeDoUsuario == nomeDoUsuario && t.NomeDoComputadorCliente == "ESTACAO-01")
                                  .ToList();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Opens the service class in a ServiceHost on a free local port with the SOAP binding
        /// (basicHttpBinding), as Service.initHosts and the configuration do, and calls it through
        /// a client channel.
        /// </summary>
        private static void peloHost<TContrato>(Type servico, Action<TContrato> chamadas)
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped at
            // once so the ServiceHost can bind to the same port.
            var ouvinte = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            ouvinte.Start();
            int porta = ((System.Net.IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            var endereco = new Uri("http://127.0.0.1:" + porta + "/ws/v1/" + servico.Name + ".svc");
            var host = new ServiceHost(servico, endereco);
            // The empty relative address serves the endpoint at the base address itself, which is
            // the address the client channel targets below.
            host.AddServiceEndpoint(typeof(TContrato), new BasicHttpBinding(), "");
            // Mono's ServiceHost.Open leaves an ambient transaction (Transaction.Current) on the
            // thread that opens it, which every later query of that thread would enlist in.
            var abertura = new System.Threading.Thread(() => host.Open());
            abertura.Start();
            // Join makes the host open before its state is checked. The opening thread then ends,
            // and the ambient transaction ends with it.
            abertura.Join();
            Assert.Equal(CommunicationState.Opened, host.State);
            var fabrica = new ChannelFactory<TContrato>(new BasicHttpBinding(), new EndpointAddress(endereco));
            try
            {
                chamadas(fabrica.CreateChannel());
            }
            finally
            {
                // Abort rather than Close, so a failed assertion inside the calls still tears down
                // the channel factory and the listening host without waiting for a graceful
                // shutdown.
                fabrica.Abort();
                host.Abort();
            }
        }

        [Fact]
        public void AdministradorDoBancoNovoEntraPeloHostSoap()
        {
            peloHost<IAutenticacaoService>(typeof(AutenticacaoService), cliente =>
            {
                // With false, an existing session of the user is reused rather than replaced.
                var session = cliente.Autentica(credenciais("ADMINISTRADOR", "ADMIN"), false);
                Assert.False(string.IsNullOrEmpty(session.SessionId));
                Assert.Equal("ADMINISTRADOR", session.Usuario.Nome);
                Assert.True(session.Usuario.IdPerfil > 0);
                Assert.Equal("ESTACAO-01", session.NomeDoComputadorCliente);
                try
                {
                    // Binding the unit of work to the returned session id shows that the session
                    // points at TESTE_AUTENTICACAO and knows its user.
                    WorkingUnit.Init(session.SessionId);
                    Assert.Equal(Banco, WorkingUnit.GetDb().Connection.Database);
                    Assert.Equal("ADMINISTRADOR", new Repositorio().Usuarios.ConsultaUsuarioDaSessao().Nome);
                }
                finally
                {
                    WorkingUnit.FinalizeWork();
                }

                // The client gets a fault; Mono's dispatcher replaces its text with the generic
                // "internal error" unless the host includes exception details.
                Assert.ThrowsAny<FaultException>(() => cliente.Autentica(credenciais("ADMINISTRADOR", "ADMIN ", "ESTACAO-02"), false));

                cliente.EncerraSessao(session.SessionId, null);
                // After EncerraSessao the session store no longer has the id, even though no
                // preferences were sent.
                Assert.Null(SessionController.GetSession(session.SessionId));
            });
        }

        [Fact]
        public void LoginRecusadoERegistradoComOMotivo()
        {
            var servico = new AutenticacaoService();

            // Only the letter case of the password differs, and it is still refused. The client
            // sees the same generic message for a wrong password and for an inactive user, while
            // the specific reason goes only into the stored record.
            var senhaErrada = Assert.Throws<FaultException>(() => servico.Autentica(credenciais("ADMINISTRADOR", "admin"), false));
            Assert.Equal("Acesso negado!", senhaErrada.Message);
            var inativo = Assert.Throws<FaultException>(() => servico.AutenticaAplicacaoCliente(credenciais("INATIVO", "SENHA")));
            Assert.Equal("Acesso negado!", inativo.Message);
            // Even with the force flag set to true, an unknown user is refused.
            Assert.Throws<FaultException>(() => servico.Autentica(credenciais("DESCONHECIDO", "SENHA"), true));

            var recusaDoAdministrador = Assert.Single(recusas("ADMINISTRADOR"));
            Assert.Equal("Acesso negado. Nome e/ou senha incorretos!", recusaDoAdministrador.Parametros);
            // The refusal for an existing user name still stores no user id.
            Assert.Null(recusaDoAdministrador.IdUsuario);
            Assert.Equal("ESTACAO-01", recusaDoAdministrador.NomeDoComputadorCliente);
            Assert.Equal("10.0.0.7", recusaDoAdministrador.EnderecoIpDoComputadorCliente);
            Assert.Equal("Acesso negado. Usuário inativo!", Assert.Single(recusas("INATIVO")).Parametros);
            Assert.Equal("Acesso negado. Nome e/ou senha incorretos!", Assert.Single(recusas("DESCONHECIDO")).Parametros);

            var bancoDesconhecido = credenciais("ADMINISTRADOR", "ADMIN");
            bancoDesconhecido.NomeDoBancoDeDados = "OUTRO_BANCO";
            // A database name that is not known gives a fault, just as bad credentials do.
            Assert.Throws<FaultException>(() => servico.Autentica(bancoDesconhecido, false));
        }

        [Fact]
        public void SessaoReutilizadaAteOUltimoLoginSairOuUmaNovaSerForcada()
        {
            var servico = new AutenticacaoService();

            // The same user logging in twice without forcing gets the same session id, and the
            // login count rises to 2.
            var primeira = servico.Autentica(credenciais("OPERADOR", "SENHA"), false);
            string doCliente = servico.AutenticaAplicacaoCliente(credenciais("OPERADOR", "SENHA"));
            Assert.Equal(primeira.SessionId, doCliente);
            Assert.Equal(2, SessionController.GetSession(doCliente).NumeroDeLogins);

            servico.EncerraSessaoDeAplicacaoCliente(doCliente);
            // With one login left, the session survives. ValidateSession is called with no
            // assertion, so the test relies on it completing without an exception.
            SessionController.ValidateSession(primeira.SessionId);

            // Forcing a new session drops the old one from the store and starts the count again at
            // 1.
            var forcada = servico.Autentica(credenciais("OPERADOR", "SENHA"), true);
            Assert.NotEqual(primeira.SessionId, forcada.SessionId);
            Assert.Null(SessionController.GetSession(primeira.SessionId));
            Assert.Equal(1, forcada.NumeroDeLogins);

            servico.EncerraSessao(forcada.SessionId, new List<PreferenciaDeUsuarioDTO>
            {
                new PreferenciaDeUsuarioDTO { NomeDaView = "ContasAPagarView", NomeDaColuna = "Observacoes", IsVisivel = true },
                new PreferenciaDeUsuarioDTO { NomeDaView = "ContasAPagarView", NomeDaColuna = "DataDeEmissaoDaNF", IsVisivel = false }
            });
            Assert.Null(SessionController.GetSession(forcada.SessionId));
            // Closing a session that has already been closed throws a plain Exception;
            // Assert.Throws requires that exact type.
            Assert.Throws<Exception>(() => servico.EncerraSessao(forcada.SessionId, null));

            var seguinte = servico.Autentica(credenciais("OPERADOR", "SENHA"), false);
            // The same column is sent twice, first visible and then hidden. The read-back expects
            // a single row for it, set to false.
            servico.EncerraSessao(seguinte.SessionId, new List<PreferenciaDeUsuarioDTO>
            {
                new PreferenciaDeUsuarioDTO { NomeDaView = "ContasAPagarView", NomeDaColuna = "Observacoes", IsVisivel = true },
                new PreferenciaDeUsuarioDTO { NomeDaView = "ContasAPagarView", NomeDaColuna = "Observacoes", IsVisivel = false }
            });

            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                // Both sessions are closed by now, so the read goes through a unit of work without
                // a session; forcada and seguinte are the same user.
                var preferencias = new Repositorio().PreferenciasDeColunas.Lista(forcada.Usuario.Id, "ContasAPagarView");
                Assert.Equal(2, preferencias.Count);
                Assert.False(preferencias.Single(p => p.NomeDaColuna == "Observacoes").IsVisivel);
                Assert.False(preferencias.Single(p => p.NomeDaColuna == "DataDeEmissaoDaNF").IsVisivel);
                // The two closes with preferences are expected to leave three records on the user
                // preferences screen for this user.
                Assert.Equal(3, WorkingUnit.GetDb().GetTable<TransacaoRealizadaEntity>()
                                           .Count(t => t.Tela == "PREFERÊNCIAS DE USUÁRIO" && t.IdUsuario == forcada.Usuario.Id));
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void HostSemOperacoesPropriasRespondeAVersaoDoServicoDeAutenticacao()
        {
            string versao = new AutenticacaoService().ConsultaVersaoDoServico();
            // The version reported is the assembly version of the assembly that holds
            // AutenticacaoService.
            Assert.Equal(typeof(AutenticacaoService).Assembly.GetName().Version.ToString(), versao);
            // FinanceiroAPIService, hosted under the IVersaoDoServico contract, is expected to
            // answer with that same version string.
            peloHost<IVersaoDoServico>(typeof(FinanceiroAPIService), cliente => Assert.Equal(versao, cliente.ConsultaVersaoDoServico()));
        }
    }
}
