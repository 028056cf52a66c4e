using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using BRANELORSmartClient;
using BusinessObjects.service;
using DataAccess.Context;
using Domain.Administracao;
using Domain.BRANELORSmart;
using Domain.dto;
using Domain.Estoques;
using Domain.Evento;
using Domain.Frota;
using Newtonsoft.Json;

namespace VeldeVik.scheduled
{
    /// <summary>
    /// Brings the fill-ups queued on the BRANELORSmart server into the system, as
    /// SincronizacaoNuntecService does for Nuntec: each one becomes a fill-up with its stock exit
    /// and entry (debited to the account of the parameter CONTA_CONTABIL_CONSUMO_DE_COMBUSTIVEIS, on
    /// the vehicle's cost centre); the server is then told which ones came in (SUCESSO) and which
    /// could not be matched (ERRO, with the reason), so only those that failed for another reason
    /// stay queued. Every run is logged as an EventoBRANELORSmart.
    /// </summary>
    public class SincronizacaoBRANELORSmartService
    {
        public const string Origem = "SvWebSincronizaAbastecimentos";

        public static Timer Timer { get; private set; }

        /// <summary>
        /// Held by the run in progress, scheduled or manual: another one waits for it, so the queue
        /// is not served to both and the same fill-ups are not brought in twice.
        /// </summary>
        private static readonly object execucao = new object();

        /// <summary>
        /// Only the first call creates the timer.
        /// </summary>
        public static void Schedule(TimeSpan dueTime, TimeSpan period)
        {
            if (Timer != null) return;
            Timer = new Timer(Execute, null, dueTime, period);
        }

        /// <summary>
        /// Timer callback: runs the sync once for each configured database, in a session of the
        /// user "SISTEMA" (see SincronizacaoNuntecService).
        /// </summary>
        public static void Execute(object stateInfo)
        {
            foreach (var name in new ContextParametersService().Read().DatabaseNames)
            {
                Session session = null;
                try
                {
                    WorkingUnit.InitWithoutSession(name);
                    var repositorio = new Repositorio();
                    var usuario = repositorio.Usuarios.Consulta("SISTEMA");
                    if (usuario == null)
                    {
                        usuario = new UsuarioBO() { Nome = "SISTEMA", Senha = "SENHA_DO_USUARIO_SISTEMA", IdPerfil = repositorio.Perfis.ListaPerfis().First().Id };
                        repositorio.Usuarios.SalvaUsuario(usuario);
                        repositorio.SubmitChanges();
                    }
                    session = SessionController.GetSession(name, usuario.Id)
                              ?? SessionController.CreateSession(name, usuario, new DataTransfer.DTO.CredenciaisDeUsuario { NomeDoBancoDeDados = name, NomeDoUsuario = usuario.Nome, SenhaDoUsuario = usuario.Senha });

                    new SincronizacaoBRANELORSmartService().Sincroniza(session, isScheduled: true);
                }
                catch (Exception ex)
                {
                    LoggerWriter.Write($"Falha na sincronização BRANELORSmart - {ex.Message}");
                }
                finally
                {
                    WorkingUnit.FinalizeWork();
                    if (session != null && --session.NumeroDeLogins <= 0)
                    {
                        SessionController.RemoveSession(session);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one sync in one transaction. Without parameters a scheduled run does nothing and a
        /// manual one fails. A fill-up that cannot be matched (vehicle, tank, fuel, date or volume)
        /// is reported back as ERRO and logged; a failure of the rest undoes the run, logs the
        /// error and tells the server nothing, so the queue is served again next time.
        /// </summary>
        public void Sincroniza(Session session, bool isScheduled)
        {
            AbastecimentosResponseDTO resposta = null;
            Monitor.Enter(execucao);
            try
            {
                WorkingUnit.Init(session.SessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var parametros = repositorio.ParametrosDeIntegracaoBRANELORSmart.ConsultaParametros();
                if (parametros == null || string.IsNullOrWhiteSpace(parametros.EnderecoDoServidor) || string.IsNullOrWhiteSpace(parametros.Token))
                {
                    if (isScheduled) return;
                    throw new Exception("Parâmetros de integração BRANELORSmart não configurados.");
                }

                var cliente = new BRANELORSmartClient.BRANELORSmartClient();
                resposta = cliente.ImportaAbastecimentos(parametros.EnderecoDoServidor, parametros.Token);
                if (resposta == null || (resposta.Status?.Codigo != null && resposta.Status.Codigo != "001"))
                    throw new Exception("BRANELORSmart: " + resposta?.Status?.Codigo + " - " + resposta?.Status?.Mensagem);
                var recebidos = resposta.Abastecimentos ?? new List<AbastecimentoDTO>();

                try
                {
                    var eventosDeEstoque = new List<EventoBO>();
                    var status = new List<AbastecimentoStatusDTO>();
                    var excecoes = new StringBuilder();
                    var abastecimentos = new List<AbastecimentoDeCombustivelBO>();
                    var idsRemotos = new Dictionary<AbastecimentoDeCombustivelBO, string>();
                    var contaDeConsumo = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CONSUMO_DE_COMBUSTIVEIS");
                    var builder = new AbastecimentoDeCombustivelBuilder(repositorio);

                    foreach (var recebido in recebidos)
                    {
                        try
                        {
                            var dataEHora = DateTime.ParseExact(recebido.DataInicio + " " + recebido.HoraInicio, new[] { "dd/MM/yyyy HH:mm", "dd/MM/yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
                            var quantidade = decimal.Parse(recebido.Volume, NumberStyles.Number, CultureInfo.InvariantCulture);
                            var abastecimento = builder.Build(dataEHora, recebido.Veiculo?.Codigo, recebido.Posto?.Nome, recebido.Combustivel?.Descricao, quantidade,
                                                              contaDeConsumo?.Id ?? 0, null);
                            abastecimento.IdCentroDeCusto = abastecimento.ItemDeImobilizado.IdCentroDeCusto;
                            abastecimentos.Add(abastecimento);
                            idsRemotos.Add(abastecimento, recebido.Id);
                        }
                        catch (Exception e)
                        {
                            excecoes.AppendLine("Abastecimento " + recebido.Id + ": " + e.Message);
                            status.Add(new AbastecimentoStatusDTO { Id = recebido.Id, Status = StatusAbastecimento.Erro, MotivoErro = e.Message });
                        }
                    }

                    repositorio.AbastecimentosDeCombustiveis.IncluiAbastecimentos(abastecimentos);
                    repositorio.SubmitChanges();

                    if (abastecimentos.Any())
                    {
                        var chaves = abastecimentos.GroupBy(a => new { a.IdLocalDeArmazenagem, a.IdItemDeEstoque })
                            .Select(grupo => new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = grupo.Key.IdLocalDeArmazenagem, IdItemDeEstoque = grupo.Key.IdItemDeEstoque })
                            .ToList();

                        var fichaDeEstoqueLockControl = new FichaDeEstoqueLockControl();
                        if (!fichaDeEstoqueLockControl.BloqueiaFichas(chaves))
                            throw new Exception("Ficha(s) de estoque em uso. Tente novamente mais tarde!");
                        var itensDeEstoque = new Dictionary<int, FichaDeEstoqueBO.Item>();
                        try
                        {
                            var fichas = repositorio.FichasDeEstoque.ListaFichas(chaves, abastecimentos.Min(a => a.DataReferencia));
                            repositorio.Associa(fichas);
                            foreach (var abastecimento in abastecimentos)
                            {
                                var item = abastecimento.BaixaEstoque();
                                itensDeEstoque.Add(abastecimento.Id, item);
                                fichas.First(f => f.IdLocalDeArmazenagem == abastecimento.IdLocalDeArmazenagem && f.IdItemDeEstoque == abastecimento.IdItemDeEstoque).Itens.Add(item);
                            }
                            foreach (var ficha in fichas)
                            {
                                eventosDeEstoque.AddRange(ficha.Recalcula());
                                repositorio.FichasDeEstoque.SalvaFicha(ficha);
                            }
                            repositorio.SubmitChanges();
                        }
                        finally
                        {
                            fichaDeEstoqueLockControl.DesbloqueiaFichas(chaves);
                        }

                        foreach (var abastecimento in abastecimentos)
                        {
                            repositorio.LancamentosContabeis.Salva(abastecimento.Contabiliza(itensDeEstoque[abastecimento.Id], abastecimento.IdContaDebito, abastecimento.IdCentroDeCusto));
                        }
                        repositorio.SubmitChanges();

                        new TransacaoRealizadaService().Salva(session.SessionId, "ABASTECIMENTOS", "INCLUSÃO", abastecimentos.Select(a => a.Id));
                        status.AddRange(abastecimentos.Select(a => new AbastecimentoStatusDTO { Id = idsRemotos[a], Status = StatusAbastecimento.Sucesso }));
                    }

                    repositorio.EventosBRANELORSmart.SalvaEvento(new EventoBRANELORSmartBO
                    {
                        Dados = JsonConvert.SerializeObject(resposta),
                        DataEHora = DateTime.Now,
                        Origem = Origem,
                        NumeroDeItens = recebidos.Count,
                        NumeroDeSucessos = abastecimentos.Count,
                        NumeroDeExcecoes = recebidos.Count - abastecimentos.Count,
                        Excecoes = excecoes.Length == 0 ? null : excecoes.ToString(),
                        Repositorio = repositorio
                    });
                    repositorio.SubmitChanges();

                    // The server is told before the commit: if it does not take the statuses, the
                    // run is undone and the fill-ups stay queued for the next one.
                    if (status.Any() && !cliente.EnviaStatus(parametros.EnderecoDoServidor, parametros.Token, new AbastecimentosPayloadDTO { Abastecimentos = status }))
                        throw new Exception("BRANELORSmart: o servidor não aceitou a situação dos abastecimentos sincronizados.");

                    WorkingUnit.CommitTransaction();
                    EventosService.IncluiEventos(WorkingUnit.GetDb().Connection.Database, eventosDeEstoque);
                }
                catch (Exception e)
                {
                    // The run is undone; only the error is logged, in a transaction of its own.
                    WorkingUnit.RollbackTransaction();
                    WorkingUnit.Init(session.SessionId);
                    WorkingUnit.StartTransaction();
                    repositorio.EventosBRANELORSmart.SalvaEvento(new EventoBRANELORSmartBO
                    {
                        Dados = JsonConvert.SerializeObject(resposta),
                        DataEHora = DateTime.Now,
                        Origem = Origem,
                        NumeroDeItens = recebidos.Count,
                        NumeroDeSucessos = 0,
                        NumeroDeExcecoes = recebidos.Count,
                        Excecoes = e.Message,
                        Repositorio = repositorio
                    });
                    repositorio.SubmitChanges();
                    WorkingUnit.CommitTransaction();
                }
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                throw new Exception(e.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
                Monitor.Exit(execucao);
            }
        }
    }
}
