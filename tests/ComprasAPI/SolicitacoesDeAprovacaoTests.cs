/*
 * Checks approval requests sent by e-mail. A purchase requisition's pre-approval request must fail
 * by name when a chosen user has no e-mail. Otherwise it is delivered once over SMTP and leaves
 * the requisition awaiting pre-approval. A purchase order's approval request must state its value
 * and must fail once the account parameter is cleared. Each database step runs through NaSessao on
 * the fixture's session. ServidorSmtp plays the server side of one SMTP conversation on a loopback
 * listener whose port is written into the e-mail account row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Compras;
using Infra.Email;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// Approval requests by e-mail, as SolicitaPreAprovacaoDeRequisicaoDeCompra and
    /// SolicitaAprovacaoDeOrdemDeCompra make and send them, through a small SMTP listener on
    /// 127.0.0.1 that the test runs.
    /// </summary>
    public class SolicitacoesDeAprovacaoTests : IClassFixture<BancoDeComprasFixture>
    {
        /// <summary>
        /// Shared by every test of the class through IClassFixture, so the session, company and
        /// order it holds are the same ones each step uses.
        /// </summary>
        private readonly BancoDeComprasFixture banco;

        public SolicitacoesDeAprovacaoTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Runs acao as one transaction on the fixture's session and returns its result, so ids
        /// made in one unit can be used by the next.
        /// </summary>
        private T NaSessao<T>(Func<Repositorio, T> acao)
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var resultado = acao(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            catch
            {
                // Rolls back before rethrowing, so a refused request leaves no rows behind and the
                // exception still reaches Assert.Throws.
                WorkingUnit.RollbackTransaction();
                throw;
            }
            finally
            {
                // Runs after both commit and rollback, so the next NaSessao call can initialise
                // the unit again.
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Accepts one SMTP session and answers the recipients and the message's text.
        /// </summary>
        internal static Task<(List<string> destinatarios, string texto)> ServidorSmtp(TcpListener servidor)
        {
            // AcceptTcpClient blocks until the service connects, so it runs on a pool thread and
            // the caller waits on the Task later; only one client is accepted.
            return Task.Run(() =>
            {
                using (var cliente = servidor.AcceptTcpClient())
                using (var fluxo = cliente.GetStream())
                using (var leitor = new StreamReader(fluxo))
                using (var escritor = new StreamWriter(fluxo) { AutoFlush = true, NewLine = "\r\n" })
                {
                    var destinatarios = new List<string>();
                    var texto = new List<string>();
                    // The 220 greeting goes first because an SMTP client waits for it before
                    // sending any command.
                    escritor.WriteLine("220 localhost");
                    string linha;
                    while ((linha = leitor.ReadLine()) != null)
                    {
                        // The upper-cased copy is used only for matching. The address comes from
                        // the original line, so "RCPT TO:<x@y>" gives "<x@y>" after Substring(8)
                        // and "x@y" after the trim.
                        var comando = linha.ToUpperInvariant();
                        if (comando.StartsWith("RCPT TO:"))
                            destinatarios.Add(linha.Substring(8).Trim(' ', '<', '>'));
                        // After the 354 reply, every line up to a lone "." becomes message text;
                        // the client's final "." is answered with 250.
                        if (comando == "DATA")
                        {
                            escritor.WriteLine("354 fim com .");
                            while ((linha = leitor.ReadLine()) != null && linha != ".")
                                texto.Add(linha);
                            escritor.WriteLine("250 ok");
                        }
                        else if (comando.StartsWith("QUIT"))
                        {
                            escritor.WriteLine("221 tchau");
                            break;
                        }
                        else
                            escritor.WriteLine("250 ok");
                    }
                    // Lines are joined with "\n", so the assertions search the text with Contains.
                    return (destinatarios, string.Join("\n", texto));
                }
            });
        }

        [Fact]
        public void pedido_de_pre_aprovacao_enviado_por_email_e_requisicao_aguarda_pre_aprovacao()
        {
            // Port 0 lets the system choose a free port, which is read back once the listener has
            // started.
            var servidor = new TcpListener(IPAddress.Loopback, 0);
            servidor.Start();
            try
            {
                var porta = ((IPEndPoint)servidor.LocalEndpoint).Port;
                // The account row is submitted first so its Id exists for the parameter. User 1
                // gets an address, the new user gets none, and a one-item requisition is saved.
                var id = NaSessao(r =>
                {
                    var db = WorkingUnit.GetDb();
                    var conta = new ContaDeEmailEntity { Descricao = "COMPRAS", ServidorSMTP = "127.0.0.1", Porta = porta, Usuario = "compras@fazenda.example", EmailParaResposta = "compras@fazenda.example" };
                    db.GetTable<ContaDeEmailEntity>().InsertOnSubmit(conta);
                    db.SubmitChanges();
                    db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = "ID_CONTA_EMAIL_ORDENS_DE_COMPRA", Valor = conta.Id.ToString() });
                    db.GetTable<UsuarioEntity>().InsertOnSubmit(new UsuarioEntity { Nome = "SEM EMAIL", Senha = "X", IdPerfil = 1, Ativo = true });
                    db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>().Where(u => u.Id == 1).First().Email = "gerente@fazenda.example";
                    db.SubmitChanges();
                    // Drops the cached parameters so the account parameter just inserted is read
                    // on the next lookup.
                    DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeComprasFixture.Banco).ParametrosDeSistema = null;
                    var requisicao = new RequisicaoDeCompraBO { Uid = Guid.NewGuid(), Repositorio = r };
                    requisicao.Atualiza(new RequisicaoDeCompraDTO { IdEmpresa = banco.Empresa, Data = new DateTime(2025, 12, 1), Itens = { new RequisicaoDeCompraDTO.ItemDTO { Descricao = "LONA", Quantidade = 3 } } });
                    r.RequisicoesDeCompras.SalvaRequisicao(requisicao);
                    r.SubmitChanges();
                    return requisicao.Id;
                });
                var semEmail = NaSessao(r => WorkingUnit.GetDb().GetTable<UsuarioEntity>().Single(u => u.Nome == "SEM EMAIL").Id);

                var servico = new VeldeVik.services.ComprasAPIService();
                // Serialises the request DTO to JSON in a stream, the form in which the service
                // takes its body.
                Func<List<int>, ApiResponseDTO> solicita = ids => servico.SolicitaPreAprovacaoDeRequisicaoDeCompra(banco.Sessao,
                    new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(new SolicitacaoDePreAprovacaoDeRequisicaoDeCompraDTO { IdRequisicao = id, IdsUsuariosDeDestino = ids }))));
                // A single user without e-mail makes the whole request fail, naming that user.
                Assert.Equal("Usuário SEM EMAIL sem e-mail cadastrado!", solicita(new List<int> { 1, semEmail }).Mensagem);

                // Accepting starts only now, and only one session is accepted, so the mail
                // captured is that of the next successful request.
                var recebido = ServidorSmtp(servidor);
                Assert.True(solicita(new List<int> { 1 }).IsSucesso);
                // The requisition's situation has changed after the first request, so a repeat is
                // refused and opens no second SMTP session.
                Assert.Equal("Operação não permitida para requisição nesta situação!", solicita(new List<int> { 1 }).Mensagem);
                Assert.True(recebido.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(new[] { "gerente@fazenda.example" }, recebido.Result.destinatarios);
                Assert.Contains("compras@fazenda.example", recebido.Result.texto);
                Assert.Equal("Aguardando pré-aprovação", NaSessao(r => r.RequisicoesDeCompras.ConsultaRequisicao(id).SituacaoDaRequisicao));

                // The order's request names its value; without the account parameter nothing can be sent.
                var ordem = NaSessao(r => { var o = r.OrdensDeCompras.Consulta(banco.Ordem); o.Repositorio = r; return o.GeraSolicitacoesDeAprovacao(new List<int> { 1 }); }).Single();
                // Replace lets the check pass whichever number format the culture used for the
                // value.
                Assert.Contains("no valor de 15.800,00", ordem.Corpo.Replace("15,800.00", "15.800,00"));
                // With the parameter set to "0", the account counts as not configured, as the
                // asserted message shows; the cache is then cleared so this value is read.
                NaSessao(r => { WorkingUnit.GetDb().GetTable<ParametroDeSistemaEntity>().Single(p => p.Nome == "ID_CONTA_EMAIL_ORDENS_DE_COMPRA").Valor = "0"; WorkingUnit.GetDb().SubmitChanges(); return 0; });
                DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeComprasFixture.Banco).ParametrosDeSistema = null;
                Assert.Equal("Conta de e-mail para envio de ordens de compra não configurada!",
                             Assert.Throws<Exception>(() => NaSessao(r => { var o = r.OrdensDeCompras.Consulta(banco.Ordem); o.Repositorio = r; return o.GeraSolicitacoesDeAprovacao(new List<int> { 1 }); })).Message);
            }
            finally
            {
                // Stopping in finally releases the port even when an assertion fails.
                servidor.Stop();
            }
        }
    }
}
