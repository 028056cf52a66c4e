/*
 * Imports fuelings from a remote XML endpoint over HTTP into each configured database and books
 * them into stock and accounting. The static Execute, run by the timer from Schedule, finds or
 * creates the SISTEMA user and a session for it in each database and calls the instance Execute
 * with isScheduled true. The instance Execute can also be called with a caller's session. It holds
 * execucao for the whole run, fetches fuelings after the stored checkpoint, saves them as
 * refuelings, locks and recalculates the affected stock cards, posts ledger entries and records a
 * transaction log, an event with the raw data and the new checkpoint. If the import fails, it
 * rolls back and stores an error event in a new transaction.
 */
using VeldeVik.Properties;
using Domain;
using Domain.Administracao;
using Domain.dto;
using Domain.Evento;
using Domain.Extensions;
using Domain.Frota;
using Domain.Estoques;
using Domain.Identities;
using Domain.interfaces;
using Domain.Nuntec;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using RestSharp;
using RestSharp.Authenticators;
using System.Data.SqlClient;
using DataAccess.Context;
using DataAccess.query;
using BusinessObjects.service;
using System.Threading;
using Domain.ContabilidadeGerencial;

namespace VeldeVik.scheduled
{
	public class SincronizacaoNuntecService
	{
        public static Timer Timer { get; private set; }

        /// <summary>
        /// Held by the run in progress, scheduled or manual: another one waits for it, so it reads
        /// the checkpoint that run moved and does not bring the same refuelings in again.
        /// </summary>
        private static readonly object execucao = new object();

        public static void Schedule(TimeSpan dueTime, TimeSpan period)
        {
            // Later calls are ignored, even with different times. The static property keeps the
            // timer referenced.
            if (Timer != null) return;
            Timer = new Timer(Execute, null, dueTime, period);
        }

        public static void Execute(object stateInfo)
        {
            var persistanceNames = new ContextParametersService().Read().DatabaseNames;

            Session session = null;
            foreach (var name in persistanceNames)
            {
                // Reset for each database, so the finally block never decrements the previous
                // database's session.
                session = null;
                try
                {
                    WorkingUnit.InitWithoutSession(name);

                    var repositorio = new Repositorio();

					var usuario = repositorio.Usuarios.Consulta("SISTEMA");
					if (usuario == null)
					{
						// The new user gets the first profile that ListaPerfis returns.
						var primeiroPerfil = repositorio.Perfis.ListaPerfis().FirstOrDefault();
						usuario = new UsuarioBO() {Nome = "SISTEMA", Senha = "SENHA_DO_USUARIO_SISTEMA", IdPerfil = primeiroPerfil.Id};
						repositorio.Usuarios.SalvaUsuario(usuario);
						repositorio.SubmitChanges();
					}

					usuario.Repositorio = repositorio;
					// An existing session for this database and user is reused. The finally block
					// below decrements its login count and removes it when the count reaches zero.
					session = SessionController.GetSession(name, usuario.Id);

					if (session == null)
                    {
						var loginDto = new DataTransfer.DTO.CredenciaisDeUsuario()
                        {
							EnderecoIpDoComputadorCliente = null,
							NomeDoBancoDeDados = name,
							NomeDoComputadorCliente = null,
							NomeDoUsuario = usuario.Nome,
							NomeDoUsuarioNoWindows = null,
							SenhaDoUsuario = usuario.Senha,							
						};
						
						session = SessionController.CreateSession(name, usuario, loginDto);
					}

                    var sincronizaNuntecService = new SincronizacaoNuntecService();
                    sincronizaNuntecService.Execute(session, isScheduled: true);
				}
                catch (Exception ex)
                {
                    // Only the message is logged, and the loop continues with the next database.
                    LoggerWriter.Write($"Falha na sincronização Nuntec - {ex.Message}");
                }
                finally
                {
                    WorkingUnit.FinalizeWork();

                    if (session != null)
                    {
                        session.NumeroDeLogins--;

                        if (session.NumeroDeLogins <= 0)
                        {
                            SessionController.RemoveSession(session);
                        }
                    }
                }
            }
        }

        public void Execute(Session session, bool isScheduled)
        {
            fuelings fuelings = null;
            // Entered before the try, so the Exit in the finally block runs only when the lock is
            // held.
            Monitor.Enter(execucao);
			try
			{
				WorkingUnit.Init(session.SessionId);
                WorkingUnit.StartTransaction();

				var repositorio = new Repositorio();
                var fichaDeEstoqueLockControl = new FichaDeEstoqueLockControl();
                var eventosDeEstoque = new List<EventoBO>();

				var parametrosDeIntegracaoNuntec = repositorio.ParametrosDeIntegracaoNuntec.ConsultaParametros();
                
                if (parametrosDeIntegracaoNuntec == null)
                {
                    // Returning skips the commit, but the outer finally still finalizes the work
                    // and releases the lock. The same happens for an inactive integration.
                    return;
                }

                parametrosDeIntegracaoNuntec.Repositorio = repositorio;

                // A manual run (isScheduled false) proceeds even when the integration is inactive.
                if (isScheduled && !parametrosDeIntegracaoNuntec.IsIntegracaoAtiva)
                {
                    return;
                }

                // Starts 30 days back when no checkpoint exists; otherwise at the last stored
                // refueling, which the filter below leaves out, so a later one created within the
                // same minute still comes in.
                var dataEHoraInicial = parametrosDeIntegracaoNuntec.DataEHoraDoUltimoAbastecimento == null
                    ? DateTime.Today.AddDays(-30)
                    : parametrosDeIntegracaoNuntec.DataEHoraDoUltimoAbastecimento.GetValueOrDefault();
                
                var options = new RestClientOptions(parametrosDeIntegracaoNuntec.EnderecoDoServidor)
                {
                    Authenticator = new HttpBasicAuthenticator(parametrosDeIntegracaoNuntec.NomeDoUsuario, parametrosDeIntegracaoNuntec.Senha)
                };

                var restClient = new RestClient(options);
                // Example: a checkpoint at 14:05:30 sends that day as yyyy-MM-dd in created_at and
                // 14:05:30 in created_at_time.
                var restRequest = new RestRequest()
                {
                    Resource = $"fuelings.xml?created_at={dataEHoraInicial:yyyy-MM-dd}&created_at_time={dataEHoraInicial:HH:mm:ss}"
                };

                // This call is outside the inner try, so its exceptions go to the outer catch:
                // that rolls back and rethrows without storing an error event.
                var response = restClient.Get(restRequest);

                try
                {
                    // Empty content or the nil-classes marker becomes an empty list, so the rest
                    // of the run goes ahead with zero items.
                    if (response.Content == null || response.Content.Contains("<nil-classes/>"))
                    {
                        fuelings = new fuelings()
                        {
                            Itens = new List<fuelings.fueling>()
                        };
                    }
                    else
                    {
                        var deserializer = new RestSharp.Serializers.Xml.XmlRestSerializer();
                        fuelings = deserializer.Deserializer.Deserialize<fuelings>(response);
                    }

                    // Keeps items created strictly after the start time and with a nonzero amount.
                    // An item stamped exactly at the checkpoint is dropped.
                    fuelings.Itens = fuelings.Itens.Where(i => i.CreatedAt > dataEHoraInicial && i.Pointing.Amount != decimal.Zero).ToList();

                    var abastecimentos = new AbastecimentoDeCombustivelBuilder(repositorio).Build(fuelings);

                    repositorio.AbastecimentosDeCombustiveis.IncluiAbastecimentos(abastecimentos);

                    repositorio.SubmitChanges();

                    if (abastecimentos.Any())
                    {
                        // One key per distinct location and item pair. Example: three refuelings,
                        // two of them from the same tank and item, give two keys.
                        var chaves = abastecimentos.GroupBy(a => new
                        {
                            a.IdLocalDeArmazenagem,
                            a.IdItemDeEstoque
                        })
                        .Select(grupo => new FichaDeEstoqueBO.Chave
                        {
                            IdLocalDeArmazenagem = grupo.Key.IdLocalDeArmazenagem,
                            IdItemDeEstoque = grupo.Key.IdItemDeEstoque
                        }).ToList();

                        // The earliest reference date among the new refuelings is passed with the
                        // keys to ListaFichas.
                        var dataMinimaDeReferenciaPermitida = abastecimentos.Min(a => a.DataReferencia);

                        var fichasBloqueadas = fichaDeEstoqueLockControl.BloqueiaFichas(chaves);

                        if (!fichasBloqueadas)
                        {
                            // The inner catch turns this into an error event, and the checkpoint
                            // stays where it was.
                            throw new Exception("Ficha(s) de estoque em uso. Tente novamente mais tarde!");
                        }

                        var itensDeEstoque = new Dictionary<int, FichaDeEstoqueBO.Item>();
                        try
                        {
                        var fichas = repositorio.FichasDeEstoque.ListaFichas(chaves, dataMinimaDeReferenciaPermitida);
                        repositorio.Associa(fichas);

                        foreach (var abastecimento in abastecimentos)
                        {
                            var item = abastecimento.BaixaEstoque();

                            // Keyed by refueling Id, which is read after the earlier
                            // SubmitChanges. A repeated Id would make Add throw.
                            itensDeEstoque.Add(abastecimento.Id, item);

                            // Adds the stock item to the loaded card for the same location and
                            // item.
                            fichas
                            .FirstOrDefault(f => f.IdLocalDeArmazenagem == abastecimento.IdLocalDeArmazenagem && f.IdItemDeEstoque == abastecimento.IdItemDeEstoque)
                            .Itens.Add(item);
                        }

                        foreach (var ficha in fichas)
                        {
                            // The item events that Recalcula returns are collected here and handed
                            // to EventosService only after the commit.
                            var modificacoesDeItens = ficha.Recalcula();

                            eventosDeEstoque.AddRange(modificacoesDeItens);
                            repositorio.FichasDeEstoque.SalvaFicha(ficha);
                        }

                        repositorio.SubmitChanges();
                        }
                        finally
                        {
                        // Unlocked once the cards are saved, or their save failed.
                        fichaDeEstoqueLockControl.DesbloqueiaFichas(chaves);
                        }

                        var debitarCentroDeCustoDoBemEmAbastecimentos = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("DEBITAR_CENTRO_DE_CUSTO_DO_BEM_EM_ABASTECIMENTOS");

                        foreach (var abastecimento in abastecimentos)
                        {
                            var itemDeEstoque = itensDeEstoque[abastecimento.Id];

                            // Without a configured account this gives 0.
                            var idContaContabilConsumo = parametrosDeIntegracaoNuntec.IdContaContabilConsumo.GetValueOrDefault();
                            // Example: with the flag on and an asset whose cost center is 7, the
                            // entry uses 7. Without the flag, or without an asset cost center, it
                            // uses the integration's consumption cost center.
                            var idCentroDeCustosConsumo = debitarCentroDeCustoDoBemEmAbastecimentos && abastecimento.ItemDeImobilizado?.IdCentroDeCusto != null
                                ? abastecimento.ItemDeImobilizado.IdCentroDeCusto
                                : parametrosDeIntegracaoNuntec.IdCentroDeCustosConsumo;
							var lancamentoContabil = abastecimento.Contabiliza(itemDeEstoque, idContaContabilConsumo, idCentroDeCustosConsumo);

                            repositorio.LancamentosContabeis.Salva(lancamentoContabil);
                        }

                        repositorio.SubmitChanges();

                        //TRANSAÇÃO REALIZADA
                        var transacaoRealizadaService = new TransacaoRealizadaService();
                        transacaoRealizadaService.Salva(session.SessionId, "ABASTECIMENTOS", "INCLUSÃO", abastecimentos.Select(a => a.Id));
                    }

                    // Stored on every run that reaches this point, with the serialized list or
                    // "Sem dados" when nothing was imported.
                    var fueling = new EventoNuntecBO()
                    {
                        Dados = fuelings.Itens.Any()
                            ? new RestSharp.Serializers.Xml.XmlRestSerializer().Serializer.Serialize(fuelings)
                            : "Sem dados",
                        DataEHora = DateTime.Now,
                        Origem = "fuelings",
                        Repositorio = repositorio
                    };

                    repositorio.EventosNuntec.SalvaEvento(fueling);
                    repositorio.SubmitChanges();

                    // The latest creation time among the filtered items. The checkpoint only moves
                    // forward.
                    var ultimoDado = fuelings.Itens.OrderByDescending(f => f.CreatedAt).FirstOrDefault();

                    if (ultimoDado != null)
                    {
                        // The stored creation time is the next run's start time.
                        if (parametrosDeIntegracaoNuntec.DataEHoraDoUltimoAbastecimento == null ||
                            parametrosDeIntegracaoNuntec.DataEHoraDoUltimoAbastecimento < ultimoDado.CreatedAt)
                        {
                            parametrosDeIntegracaoNuntec.DataEHoraDoUltimoAbastecimento = ultimoDado.CreatedAt;
                        }
                    }

                    // Saved even when the checkpoint did not change.
                    repositorio.ParametrosDeIntegracaoNuntec.SalvaParametros(parametrosDeIntegracaoNuntec);
                    repositorio.SubmitChanges();
                }
                catch (Exception e)
                {
                    // Rolls back everything this run wrote so far, then opens a new unit of work
                    // so the error event commits on its own.
                    WorkingUnit.RollbackTransaction();
                    WorkingUnit.FinalizeWork();
                    WorkingUnit.Init(session.SessionId);
                    WorkingUnit.StartTransaction();

                    var eventNuntec = new EventoNuntecBO
                    {
                        Dados = (fuelings != null && fuelings.Itens != null) && 
                                (fuelings.Itens.Any())
                            ? new RestSharp.Serializers.Xml.XmlRestSerializer().Serializer.Serialize(fuelings)
                            : "Sem dados",
                        DataEHora = DateTime.Now,
                        Excecoes = e.Message,
                        Origem = "fuelings",
                        Repositorio = repositorio
                    };
                    repositorio.EventosNuntec.SalvaEvento(eventNuntec);
                    repositorio.SubmitChanges();
                    WorkingUnit.CommitTransaction();
                }
                // A committed SqlTransaction reports a null Connection, so this commits only on
                // the success path.
                if (WorkingUnit.GetDb()?.Transaction?.Connection != null)
                {
                    WorkingUnit.CommitTransaction();
                }
                // Uses the database name of the current connection.
                EventosService.IncluiEventos(WorkingUnit.GetDb().Connection.Database, eventosDeEstoque);
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                // Wraps only the message. The static Execute logs it per database.
                throw new Exception(e.Message);
            }
            finally
            {
                // Runs on every exit, including the early returns, before the lock is released.
                WorkingUnit.FinalizeWork();
                Monitor.Exit(execucao);
            }
        }

    }
}
