/*
 * Serves the purchasing module as web operations that exchange JSON: requisitions and their
 * approval requests, purchase orders, fleet service orders, DFe summaries and XMLs, incoming
 * invoices, freight, service measurements and quotation maps. Most operations follow one shape:
 * ValidateSession, WorkingUnit.Init, then for writes StartTransaction, a new Repositorio, domain
 * changes, SubmitChanges, an audit entry through TransacaoRealizadaService and CommitTransaction,
 * with RollbackTransaction in the catch and FinalizeWork in finally. Request bodies arrive as a
 * Stream read to the end and deserialized with Json.NET. Results travel as JSON text in
 * ApiResponseDTO.Dados, and failures come back as IsSucesso false with the exception message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.ServiceModel.Web;
using System.Text;
using BusinessObjects.manager;
using BusinessObjects.service;
using Constants.VO;
using DataAccess.Context;
using DataAccess.Reader;
using Domain;
using Domain.Administracao;
using Domain.Compras;
using Domain.ContabilidadeGerencial;
using Domain.entity;
using Domain.Financeiro;
using Domain.Frotas;
using Domain.Vendas;
using DataTransfer.DTO;
using DataTransfer.Requests;
using Infra;
using Infra.Email;
using Infra.NFe;
using Infra.TypeExtension;
using Newtonsoft.Json;
using nfe400;
using VeldeVik.localServices;

namespace VeldeVik.services
{
    /// <summary>
    /// Holds no fields; each operation builds its own Repositorio, readers and services, so the
    /// only state that spans calls is whatever sits behind the static WorkingUnit and
    /// SessionController calls.
    /// </summary>
    public class ComprasAPIService : IComprasAPIService
    {
        /// <summary>
        /// Read-only listing: no transaction is started, so the catch has nothing to roll back. The
        /// reader's result reaches the client as JSON text inside Dados, not as a nested object.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeServicosFrotas(string sessionId, Stream inputStream)
        {
            // Called before the try, so an exception from session validation leaves this method
            // unconverted, and neither the failure response nor FinalizeWork runs for it.
            SessionController.ValidateSession(sessionId);

            try
            {
                // Init precedes any reader or repository use; the matching FinalizeWork in finally
                // runs on success and failure alike.
                WorkingUnit.Init(sessionId);
                
                var inputStreamReader = new StreamReader(inputStream);
                // An empty body deserializes to null with Json.NET, and that null is what the
                // reader then receives as the filter.
                var filtro = JsonConvert.DeserializeObject<FiltroDeOrdensDeServicosFrotasDTO>(inputStreamReader.ReadToEnd());
                var reader = new OrdensDeServicosFrotasReader();
                var response = reader.ListaOrdens(filtro);

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                // Only the exception message is returned; type and stack trace are dropped. Unlike
                // the DFe operations further down, the HTTP status is not set here.
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Moves a batch of fleet service orders to the invoiced state. All saves go through one
        /// SubmitChanges inside one transaction, so the batch is written together or not at all.
        /// </summary>
        public ApiResponseDTO AtribuiSituacaoFaturadaAOrdensDeServicosFrotas(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                // The acting user's id comes from the session, not from the body, and is passed to
                // each order's AtribuiSituacaoFaturada.
                var session = SessionController.GetSession(sessionId);
                var idUsuario = session.Usuario.Id;

                var inputStreamReader = new StreamReader(inputStream);
                // The body is a JSON array of order ids, for example [12, 15].
                var ids = JsonConvert.DeserializeObject<List<int>>(inputStreamReader.ReadToEnd());

                var ordens = repositorio.OrdensDeServicosFrotas.ListaOrdensIdentificadas(ids);

                // The count comparison is the only existence check, and it fails the whole batch
                // before any change. If the list repeats an id and the lookup returns that order
                // once, the counts also differ and the call fails.
                if (ordens.Count != ids.Count) throw new Exception("Uma ou mais ordens não foram encontradas!");
                
                foreach (var ordem in ordens)
                {
                    // The repository is attached before the domain call, as in the other write
                    // operations of this class.
                    ordem.Repositorio = repositorio;
                    // The result bundles everything to persist besides the order itself: an
                    // integration event, a main billable record and, in some cases, a rebate
                    // billable.
                    var resultado = ordem.AtribuiSituacaoFaturada(idUsuario);
                    repositorio.OrdensDeServicosFrotas.SalvaOrdem(ordem);
                    repositorio.EventosDeIntegracaoFrotas.SalvaEvento(resultado.Evento);
                    repositorio.Faturaveis.Salva(resultado.FaturavelPrincipal);
                    // The rebate billable is optional; when the result carries none, only the main
                    // one is saved.
                    if (resultado.FaturavelDoRebate != null)
                    {
                        repositorio.Faturaveis.Salva(resultado.FaturavelDoRebate);
                    }
                }
                
                // There is a single SubmitChanges after the loop, so nothing is written unless
                // every order in the batch has accepted the state change.
                repositorio.SubmitChanges();

                // The audit entry is written after SubmitChanges and before CommitTransaction. Its
                // last argument records the new state as the log detail.
                new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE SERVIÇO FROTAS", "ALTERAÇÃO DE SITUAÇÃO", ids.ToArray(), "Situação <Faturada>");
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                // Any exception lands here, the not-found check included, and the transaction is
                // rolled back before the failure response is built.
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Sends e-mail notifications for the given fleet service orders.
        /// NotificacaoDeOrdemDeServicoFrotasService both builds and sends them; this method only
        /// wires in the repository and logs the audit entry.
        /// </summary>
        public ApiResponseDTO EnviaEmailsDeNotificacaoDeOrdensDeServicosFrotas(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(inputStreamReader.ReadToEnd());

                var service = new NotificacaoDeOrdemDeServicoFrotasService(repositorio);
                var notificacoes = service.GeraNotificacoes(ids);
                // Messages are sent before the audit entry and CommitTransaction. If a later step
                // throws, the transaction is rolled back, but e-mails already sent stay sent.
                service.EnviaNotificacoes(notificacoes);
                
                new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE SERVIÇO FROTAS", "NOTIFICAÇÃO POR E-MAIL", ids.ToArray());
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Filtered listing of requisitions; the body is a FiltroDeRequisicoesDeComprasDTO, and the
        /// reader's result is returned as JSON text.
        /// </summary>
        public ApiResponseDTO ListaRequisicoesDeCompras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                
                var inputStreamReader = new StreamReader(inputStream);
                var filtro = JsonConvert.DeserializeObject<FiltroDeRequisicoesDeComprasDTO>(inputStreamReader.ReadToEnd());
                var reader = new RequisicoesDeComprasReader();
                var response = reader.ListaRequisicoes(filtro);

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The company id arrives from the URL as text and is converted with ToInt before the
        /// query; a conversion failure becomes a failure response.
        /// </summary>
        public ApiResponseDTO ListaRequisicoesDeComprasEmAberto(string sessionId, string idEmpresa)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var reader = new RequisicaoDeCompraReader();
                var response = reader.ListaRequisicoesEmAberto(idEmpresa.ToInt());

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Takes no input besides the session; the proxy reader alone decides which requisitions
        /// are returned.
        /// </summary>
        public ApiResponseDTO ListaRequisicoesDeComprasSemMapa(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var response = new RequisicoesDeComprasProxyReader().ListaRequisicoesSemMapa();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one requisition by id. Whatever the reader returns is serialized as is, so a
        /// null result reaches the client as the text null.
        /// </summary>
        public ApiResponseDTO ConsultaRequisicaoDeCompra(string sessionId, string idRequisicao)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var requisicao = new RequisicaoDeCompraReader().ConsultaRequisicao(idRequisicao.ToInt());
                
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(requisicao)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Both the requisition id and the version number come from the URL and are converted with
        /// ToInt; the reader looks up that single version.
        /// </summary>
        public ApiResponseDTO ConsultaVersaoDeRequisicaoDeCompra(string sessionId, string idRequisicao, string numeroDaVersao)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                
                var versao = new VersaoDeRequisicaoDeCompraReader().ConsultaVersaoDeRequisicao(idRequisicao.ToInt(), numeroDaVersao.ToInt());
                
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(versao)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        
        /// <summary>
        /// Closes purchasing on a batch of requisitions. A missing id fails the whole batch, and
        /// the state change runs on every loaded requisition before one save and one SubmitChanges.
        /// </summary>
        public ApiResponseDTO AtribuiSituacaoDeCompraEncerradaEmRequisicoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(inputStreamReader.ReadToEnd());

                var requisicoes = repositorio.RequisicoesDeCompras.ListaRequisicoes(ids);

                // This is the same count-based check as for the fleet orders. The message is
                // singular, but it fires when any id in the list is not found.
                if (requisicoes.Count != ids.Count) throw new Exception("Requisição não encontrada!");

                // Called on the whole list before any domain method runs; the single-entity
                // operations set Repositorio on the entity at this same point.
                repositorio.Associa(requisicoes);
                
                foreach (var requisicao in requisicoes)
                {
                    requisicao.AtribuiSituacaoDeCompraEncerrada();
                }

                // Saved as one list after the loop, so if the state change throws for any
                // requisition, nothing is saved.
                repositorio.RequisicoesDeCompras.SalvaRequisicoes(requisicoes);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "ALTERAÇÃO DE SITUAÇÃO", ids.ToArray(), "Compra encerrada");
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The reverse of the closing operation, with the same loading, check and save order. It
        /// calls DesfazSituacaoDeCompraEncerrada and logs a different detail text.
        /// </summary>
        public ApiResponseDTO DesfazSituacaoDeCompraEncerradaEmRequisicoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(inputStreamReader.ReadToEnd());

                var requisicoes = repositorio.RequisicoesDeCompras.ListaRequisicoes(ids);

                if (requisicoes.Count != ids.Count) throw new Exception("Requisição não encontrada!");

                repositorio.Associa(requisicoes);
                
                foreach (var requisicao in requisicoes)
                {
                    requisicao.DesfazSituacaoDeCompraEncerrada();
                }

                repositorio.RequisicoesDeCompras.SalvaRequisicoes(requisicoes);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "ALTERAÇÃO DE SITUAÇÃO", ids.ToArray(), "Desfez compra encerrada");
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a requisition from its DTO, then records a new version of it; an Id
        /// of 0 in the body means create.
        /// </summary>
        public ApiResponseDTO SalvaRequisicaoDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var requisicaoDTO = JsonConvert.DeserializeObject<RequisicaoDeCompraDTO>(inputStreamReader.ReadToEnd());

                // Id 0 builds a new requisition with a fresh Guid; any other Id loads the stored
                // one. That lookup may return null, which the next line rejects.
                var requisicaoBO = 
                    requisicaoDTO.Id != 0 
                        ? repositorio.RequisicoesDeCompras.ConsultaRequisicao(requisicaoDTO.Id) 
                        : new RequisicaoDeCompraBO { Uid = Guid.NewGuid() };
                
                if (requisicaoBO == null) throw new Exception("Requisição não encontrada!");

                requisicaoBO.Repositorio = repositorio;
                requisicaoBO.Atualiza(requisicaoDTO);
                repositorio.RequisicoesDeCompras.SalvaRequisicao(requisicaoBO);
                // The requisition is submitted first, so the version below is generated only after
                // the requisition itself has been written.
                repositorio.SubmitChanges();

                // Every save produces a version, and its NumeroDaVersao goes into the audit detail
                // as "Versão: N", for example "Versão: 3".
                VersaoDeRequisicaoDeCompraBO versao = requisicaoBO.GeraVersao();
                repositorio.VersoesDeRequisicoesDeCompras.SalvaVersao(versao);
                repositorio.SubmitChanges();

                // Decided from the DTO's Id, which still holds the value the client sent.
                var novoCadastro = requisicaoDTO.Id == 0;

                new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", novoCadastro ? "INCLUSÃO" : "ALTERAÇÃO", requisicaoBO.Id, string.Format("Versão: {0}", versao.NumeroDaVersao));
                
                // A requisition created already approved gets a second audit entry for the
                // approval. Edits that leave it approved get no such entry here.
                if (novoCadastro && requisicaoBO.IsAprovada)
                {
                    new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "APROVAÇÃO", requisicaoBO.Id, string.Format("Versão: {0}", versao.NumeroDaVersao));
                }
                
                WorkingUnit.CommitTransaction();
                
                // Dados carries the serialized Identificador of the saved requisition.
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(requisicaoBO.Identificador) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Asks chosen users to pre-approve a requisition. It is allowed only from the two waiting
        /// states tested below; it e-mails the requests, moves the requisition to "Aguardando
        /// pré-aprovação" and logs every recipient.
        /// </summary>
        public ApiResponseDTO SolicitaPreAprovacaoDeRequisicaoDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                
                var inputStreamReader = new StreamReader(inputStream);
                var solicitacaoDto = JsonConvert.DeserializeObject<SolicitacaoDePreAprovacaoDeRequisicaoDeCompraDTO>(inputStreamReader.ReadToEnd());
                
                var requisicao = repositorio.RequisicoesDeCompras.ConsultaRequisicao(solicitacaoDto.IdRequisicao);
                
                if (requisicao == null) throw new Exception("Requisição não encontrada!");

                requisicao.Repositorio = repositorio;
                
                // States are compared as exact strings. A requisition in any other state, for
                // example "Aguardando aprovação", is rejected before any e-mail is generated.
                if (requisicao.SituacaoDaRequisicao != "Aguardando solicitação de pré-aprovação" && 
                    requisicao.SituacaoDaRequisicao != "Aguardando providências para pré-aprovação")
                    throw new Exception("Operação não permitida para requisição nesta situação!");
                
                // Produces one parameter object per message, with IdsUsuariosDeDestino from the
                // body choosing the recipients.
                var parametros = requisicao.GeraSolicitacoesDePreAprovacao(solicitacaoDto.IdsUsuariosDeDestino);

                foreach (var parametro in parametros)
                {
                    // Messages go out one by one. An exception from Send aborts the loop, and the
                    // state change below is never made.
                    new EmailSender().Send(parametro, null);    
                }
                
                requisicao.SituacaoDaRequisicao = "Aguardando pré-aprovação";
                repositorio.RequisicoesDeCompras.SalvaRequisicao(requisicao);
                repositorio.SubmitChanges();

                // Gathers the recipients of all messages so the audit detail lists them joined
                // with ";".
                var destinatarios = new List<string>();
                foreach (var parametro in parametros)
                {
                    destinatarios.AddRange(parametro.Destinatarios);
                }

                new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "SOLICITAÇÃO DE PRÉ-APROVAÇÃO", solicitacaoDto.IdRequisicao, destinatarios.ToSeparatedString(";"));
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Requests approval of a requisition by e-mail. Unlike the pre-approval request there is
        /// no state guard; the state changes only when IsAguardandoProvidenciasParaAprovacao is
        /// true.
        /// </summary>
        public ApiResponseDTO SolicitaAprovacaoDeRequisicaoDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                
                var inputStreamReader = new StreamReader(inputStream);
                var solicitacaoDto = JsonConvert.DeserializeObject<SolicitacaoDeAprovacaoDeRequisicaoDeCompraDTO>(inputStreamReader.ReadToEnd());
                
                var requisicao = repositorio.RequisicoesDeCompras.ConsultaRequisicao(solicitacaoDto.IdRequisicao);
                
                if (requisicao == null) throw new Exception("Requisição não encontrada!");

                requisicao.Repositorio = repositorio;

                if (requisicao.IsAguardandoProvidenciasParaAprovacao)
                {
                    // This state change is set and submitted before GeraSolicitacoesDeAprovacao
                    // runs, so the messages are built from the requisition in its new state.
                    requisicao.SituacaoDaRequisicao = "Aguardando aprovação";
                    repositorio.RequisicoesDeCompras.SalvaRequisicao(requisicao);
                    repositorio.SubmitChanges();
                }
                
                var parametros = requisicao.GeraSolicitacoesDeAprovacao(solicitacaoDto.IdsUsuariosDeDestino);

                foreach (var parametro in parametros)
                {
                    new EmailSender().Send(parametro, null);    
                }
                
                var destinatarios = new List<string>();
                foreach (var parametro in parametros)
                {
                    destinatarios.AddRange(parametro.Destinatarios);
                }

                new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "SOLICITAÇÃO DE APROVAÇÃO", solicitacaoDto.IdRequisicao, destinatarios.ToSeparatedString(";"));
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Pre-approves a batch of requisitions. There is no count check here: only the
        /// requisitions ListaRequisicoes returns are pre-approved, while the audit entry lists
        /// every id sent.
        /// </summary>
        public ApiResponseDTO PreAprovaRequisicoesDeCompras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(inputStreamReader.ReadToEnd());

                var requisicoes = repositorio.RequisicoesDeCompras.ListaRequisicoes(ids);
                
                repositorio.Associa(requisicoes);
                
                foreach (var requisicao in requisicoes)
                {
                    // PreAprova is called and saved per requisition, and one SubmitChanges after
                    // the loop writes them together.
                    requisicao.PreAprova();
                    repositorio.RequisicoesDeCompras.SalvaRequisicao(requisicao);
                }

                repositorio.SubmitChanges();
                
                new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "PRÉ-APROVAÇÃO", ids.ToArray());
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Same flow as pre-approval, except it calls Aprova on each requisition and logs
        /// "APROVAÇÃO" for all requested ids.
        /// </summary>
        public ApiResponseDTO AprovaRequisicoesDeCompras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(inputStreamReader.ReadToEnd());

                var requisicoes = repositorio.RequisicoesDeCompras.ListaRequisicoes(ids);
                
                repositorio.Associa(requisicoes);
                
                foreach (var requisicao in requisicoes)
                {
                    requisicao.Aprova();
                    repositorio.RequisicoesDeCompras.SalvaRequisicao(requisicao);
                }

                repositorio.SubmitChanges();
                
                new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "APROVAÇÃO", ids.ToArray());
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one purchase order by the id given in the URL, serialized as the reader returns
        /// it.
        /// </summary>
        public ApiResponseDTO ConsultaOrdemDeCompra(string sessionId, string idOrdem)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var ordem = new OrdemDeCompraReader().ConsultaOrdem(idOrdem.ToInt());
                
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(ordem)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the latest order of a company; the reader decides which order counts as the
        /// latest.
        /// </summary>
        public ApiResponseDTO ConsultaUltimaOrdemDeCompraDaEmpresa(string sessionId, string idEmpresa)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var ordem = new OrdemDeCompraReader().ConsultaUltimaOrdem(idEmpresa.ToInt());
                
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(ordem)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Both dates are required. ToDateTime yields a nullable value, and .Value throws
        /// InvalidOperationException when it is null; the catch returns that as a failure.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeComprasDoPeriodo(string sessionId, string dataInicial, string dataFinal)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var response = 
                    new OrdensDeComprasReader()
                        .ListaOrdens(
                            dataInicial.ToDateTime().Value, 
                            dataFinal.ToDateTime().Value);

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }


        /// <summary>
        /// Takes no filter besides the session; the reader alone chooses the orders returned.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeComprasDeServicosAgricolas(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var response = new OrdensDeComprasReader().ListaOrdensDeComprasDeServicosAgricolas();

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The supplier id from the URL goes to the int overload of ListaOrdens; the period listing
        /// above uses the DateTime overload.
        /// </summary>
        public ApiResponseDTO ListaItensDeOrdensDeComprasDoFornecedor(string sessionId, string idFornecedor)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var response = new OrdensDeComprasReader().ListaOrdens(idFornecedor.ToInt());

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        
        /// <summary>
        /// The search option and argument reach the reader as raw strings; this method does not
        /// interpret them.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeComprasFrotasAVincular(string sessionId, string opcaoDeBusca, string argumentoBusca)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var ordens = new OrdemDeCompraFrotasReader().ListaOrdensAVincular(opcaoDeBusca, argumentoBusca);
                
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(ordens)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The supplier is required and converted with ToInt, while the company goes through
        /// ToNulableInt, so the reader receives it as int?.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeCompraComSaldoAReceber(
            string sessionId, 
            string idFornecedor, 
            string idEmpresa)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var ordens = 
                    new OrdemDeCompraComSaldoAReceberReader()
                        .ListaOrdens(idFornecedor.ToInt(), idEmpresa.ToNulableInt());
                
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(ordens)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        
        /// <summary>
        /// Only the supplier is a plain int; item and company are nullable filters. All three are
        /// converted before the reader is built, so a bad value fails the call before any query
        /// runs.
        /// </summary>
        public ApiResponseDTO ListaItensDeOrdensDeComprasComSaldoAReceber(
            string sessionId, 
            string idFornecedor, 
            string idItemDeEstoque,
            string idEmpresa)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var fornecedor = idFornecedor.ToInt();
                var item = idItemDeEstoque.ToNulableInt();
                var empresa = idEmpresa.ToNulableInt();

                var itensDeOrdensDeCompra = 
                    new ItensDeOrdensDeCompraAVincularReader().Lista(fornecedor, item, empresa);
                
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(itensDeOrdensDeCompra)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        
        /// <summary>
        /// Saves a purchase order and keeps its source requisitions in step. Quantities edited on
        /// the order's origins are copied back to the requisition items, the approval and
        /// spending-limit rules are applied, and the foreign-currency document is saved or removed
        /// to match the order's currency.
        /// </summary>
        public ApiResponseDTO SalvaOrdemDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                // The session user is needed for approving new orders and for the spending-limit
                // check below.
                var usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();

                var inputStreamReader = new StreamReader(inputStream);
                var ordemDTO = JsonConvert.DeserializeObject<OrdemDeCompraDTO>(inputStreamReader.ReadToEnd());

                // IdOrdem 0 creates a new order with a fresh Guid; otherwise the stored order is
                // loaded and checked for null on the next line.
                var ordemBO = ordemDTO.IdOrdem != 0
                    ? repositorio.OrdensDeCompras.Consulta(ordemDTO.IdOrdem)
                    : new OrdemDeCompraBO {Uid = Guid.NewGuid()};
                
                if (ordemBO == null) throw new Exception("Ordem não encontrada!");

                ordemBO.Repositorio = repositorio;
                
                // The requisition sync below walks ordemBO.Requisicoes as it stands after Atualiza
                // has applied the DTO.
                ordemBO.Atualiza(ordemDTO);

                // Keyed by requisition Id, so a requisition touched by several items or origins is
                // saved and logged only once.
                var requisicoesAlteradas = new Dictionary<int, RequisicaoDeCompraBO>();
                
                // For each origin of each DTO item, every requisition item whose Id equals the
                // origin's IdItemDeRequisicao takes the requisitioned quantity. For example, an
                // origin with IdItemDeRequisicao 7 and QuantidadeRequisitada 12, where requisition
                // 3 holds item 7 at quantity 10, sets it to 12 and marks requisition 3 as changed.
                foreach (var item in ordemDTO.Itens)
                {
                    foreach (var origem in item.Origens)
                    {
                        foreach (var requisicao in ordemBO.Requisicoes)
                        {
                            foreach (var itemDeRequisicao in requisicao.Itens.Where(i => i.Id == origem.IdItemDeRequisicao))
                            {
                                // Only real differences count, so resending the same quantities
                                // leaves requisicoesAlteradas empty, and no requisition is saved
                                // or logged.
                                if (itemDeRequisicao.Quantidade != origem.QuantidadeRequisitada)
                                {
                                    itemDeRequisicao.Quantidade = origem.QuantidadeRequisitada;

                                    if (!requisicoesAlteradas.ContainsKey(requisicao.Id))
                                    {
                                        requisicoesAlteradas.Add(requisicao.Id, requisicao);
                                    }
                                }
                            }
                        }
                    }
                }

                if (requisicoesAlteradas.Any())
                {
                    repositorio.RequisicoesDeCompras.SalvaRequisicoes(requisicoesAlteradas.Values);
                }

                // A new order is one whose Id is still 0 at this point, before the first
                // SubmitChanges.
                var estavaEmAberto = ordemBO.Id == 0;

                // A new order that arrives approved is approved here by the session user. An
                // existing approved order with approval by spending limit needs ValorAlcadaCompras
                // of at least ValorLiquidoEmMoedaCorrente. A limit of 5000 against a value of 6000
                // throws "Alçada insuficiente!", while 6000 against 6000 passes, because the test
                // is strictly less than.
                if (estavaEmAberto && ordemBO.IsAprovada)
                {
                    ordemBO.Aprova(usuario);
                }
                else if (ordemBO.IsAprovada && ordemBO.IsAprovacaoPorAlcada)
                {
                    if (usuario.ValorAlcadaCompras < ordemBO.ValorLiquidoEmMoedaCorrente)
                        throw new Exception("Alçada insuficiente!");
                }
                
                repositorio.OrdensDeCompras.Salva(ordemBO);

                // Submitted before the empenho check and the currency document handling, which
                // both work on the order after it has been written.
                repositorio.SubmitChanges();

                // The empenho check runs only for companies flagged ControlarComprasPorEmpenho.
                // Any exception from it reaches the catch, which rolls the transaction back.
                if (ordemBO.Empresa.ControlarComprasPorEmpenho)
                {
                    ordemBO.ValidaEmpenho();
                }

                // For a currency id above 1 with a foreign-currency document, the document is
                // linked to the order's Id, read after the SubmitChanges above, and then saved.
                if (ordemBO.IdMoeda > 1 && ordemBO.DocumentoEmMoedaEstrangeira != null)
                {
                    ordemBO.DocumentoEmMoedaEstrangeira.IdDocumento = ordemBO.Id;
                    repositorio.DocumentosEmMoedaEstrangeira.Salva(ordemBO.DocumentoEmMoedaEstrangeira);
                    repositorio.SubmitChanges();
                }

                // When the order is now in currency id 1 but IdMoedaOriginal is above 1, the
                // foreign-currency document stored for this order is deleted. For example,
                // IdMoedaOriginal 2 with IdMoeda 1 deletes it, while IdMoeda 2 goes through the
                // branch above instead.
                if (ordemBO.IdMoeda == 1 && ordemBO.IdMoedaOriginal > 1)
                {
                    repositorio.DocumentosEmMoedaEstrangeira.Exclui("Ordem de Compra", ordemBO.Id);
                    repositorio.SubmitChanges();
                }
                
                // Inclusion versus change is decided from the DTO's IdOrdem. The approval entry
                // depends on the client's Aprovar flag, not on the IsAprovada test above.
                new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE COMPRAS", ordemDTO.IdOrdem == 0 ? "INCLUSÃO" : "ALTERAÇÃO", ordemBO.Id);
                
                if (ordemDTO.Aprovar)
                {
                    new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE COMPRAS", "APROVAÇÃO", ordemBO.Id);
                }
                
                // All changed requisitions share one audit entry that lists their ids.
                if (requisicoesAlteradas.Any())
                {
                    new TransacaoRealizadaService().Salva(sessionId, "REQUISIÇÕES DE COMPRAS", "ALTERAÇÃO", requisicoesAlteradas.Values.Select(r => r.Id));
                }
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(ordemBO.Identificador) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Approves a batch of orders as the session user and returns each order's Situacao after
        /// approval, paired with its Id.
        /// </summary>
        public ApiResponseDTO AprovaOrdensDeCompras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();

                var inputStreamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(inputStreamReader.ReadToEnd());

                var ordens = repositorio.OrdensDeCompras.ListaOrdens(ids);

                // The count check fails the whole batch if any id is not found.
                if (ordens.Count != ids.Count) throw new Exception("Ordem não encontrada!");

                repositorio.Associa(ordens);
                
                foreach (var ordem in ordens)
                {
                    ordem.Aprova(usuario);
                    
                }
                
                // Saved as one list and submitted once, after every Aprova call has succeeded.
                repositorio.OrdensDeCompras.Salva(ordens);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE COMPRAS", "APROVAÇÃO", ids.ToArray());
                
                // A lazy projection of Id and Situacao text. It is enumerated by ToList at the
                // return, after commit, reading the in-memory orders as Aprova left them.
                var ordensSituacoes = ordens.Select(o => new IdentificadorDTO { Id = o.Id, Dados = o.Situacao.ToString() });
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(ordensSituacoes.ToList()) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes a purchase order; the body is a bare JSON number such as 42.
        /// </summary>
        public ApiResponseDTO ExcluiOrdemDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var id = JsonConvert.DeserializeObject<int>(inputStreamReader.ReadToEnd());
                
                var ordem = repositorio.OrdensDeCompras.Consulta(id);
                
                if (ordem == null) throw new Exception("Ordem não encontrada!");

                ordem.Repositorio = repositorio;

                // For a currency id above 1, the foreign-currency document keyed by "Ordem de
                // Compra" and this id is deleted before the order itself.
                if (ordem.IdMoeda > 1)
                {
                    repositorio.DocumentosEmMoedaEstrangeira.Exclui("Ordem de Compra", id);
                }
                
                repositorio.OrdensDeCompras.ExcluiOrdem(id);
                
                repositorio.SubmitChanges();
                
                new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE COMPRAS", "EXCLUSÃO", id);
                
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists the deliveries of one order item, with the item id taken from the URL.
        /// </summary>
        public ApiResponseDTO ListaEntregasDeItemDeOrdem(string sessionId, string idItemDeOrdemDeCompra)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var response = new DetalhamentoDeEntregasReader().ListaEntregasDeItem(idItemDeOrdemDeCompra.ToInt());

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Sends approval requests for an order to the chosen users and logs the recipients. Unlike
        /// the requisition variants, the order itself is neither changed nor saved.
        /// </summary>
        public ApiResponseDTO SolicitaAprovacaoDeOrdemDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                
                var inputStreamReader = new StreamReader(inputStream);
                var solicitacaoDto = JsonConvert.DeserializeObject<SolicitacaoDeAprovacaoDeOrdemDeCompraDTO>(inputStreamReader.ReadToEnd());
                
                var ordem = repositorio.OrdensDeCompras.Consulta(solicitacaoDto.IdOrdem);
                
                if (ordem == null) throw new Exception("Ordem não encontrada!");

                ordem.Repositorio = repositorio;
                
                var parametros = ordem.GeraSolicitacoesDeAprovacao(solicitacaoDto.IdsUsuariosDeDestino);

                foreach (var parametro in parametros)
                {
                    new EmailSender().Send(parametro, null);    
                }

                var destinatarios = new List<string>();
                foreach (var parametro in parametros)
                {
                    destinatarios.AddRange(parametro.Destinatarios);
                }

                new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE COMPRAS", "SOLICITAÇÃO DE APROVAÇÃO", solicitacaoDto.IdOrdem, destinatarios.ToSeparatedString(";"));
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Cancels one order. The body is its id as a bare JSON number, and Cancela applies the
        /// domain rule before the order is saved and submitted.
        /// </summary>
        public ApiResponseDTO CancelaOrdemDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var inputStreamReader = new StreamReader(inputStream);
                var idOrdem = JsonConvert.DeserializeObject<int>(inputStreamReader.ReadToEnd());
                
                var ordem = repositorio.OrdensDeCompras.Consulta(idOrdem);
                
                if (ordem == null) throw new Exception("Ordem não encontrada!");

                ordem.Repositorio = repositorio;

                ordem.Cancela();
                
                repositorio.OrdensDeCompras.Salva(ordem);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "ORDENS DE COMPRAS", "CANCELAMENTO", idOrdem);
                
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Tells the client whether it may start a DFe download now. The answer is true when no
        /// "RESUMOS DE NFes" inclusion has been logged yet, or when the last one is more than 16
        /// seconds old.
        /// </summary>
        public ApiResponseDTO AutorizaDownloadDeDFes(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var transacao = repositorio.TransacoesRealizadas.ConsultaUltimaTransacao("RESUMOS DE NFes", "INCLUSÃO");

                var tempoMaximoDeEspera = new TimeSpan(0, 0, 16);
                // Null when no such transaction exists, which the next line treats as permission.
                TimeSpan? tempoDesdeAUltimaTransacao = transacao != null ? DateTime.Now - transacao.DataEHora : (TimeSpan?) null;
                // The comparison is strict, so exactly 16 seconds after the last inclusion the
                // answer is still false. For example, an inclusion 10 seconds ago gives false, and
                // one 20 seconds ago gives true.
                var podeExecutar = tempoDesdeAUltimaTransacao == null || tempoDesdeAUltimaTransacao > tempoMaximoDeEspera;
                
                // Only a read happens inside this transaction; committing simply closes it.
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO {IsSucesso = true, Dados = JsonConvert.SerializeObject(podeExecutar)};
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                // The DFe operations report failure through the HTTP response as well: status 500
                // with the exception message as status description, besides the IsSucesso false
                // body.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Filtered summary listing; the body is a FiltroResumosNFesDTO. It is read-only, so there
        /// is no transaction to roll back.
        /// </summary>
        public ApiResponseDTO ListaResumosDeDFes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var streamReader = new StreamReader(inputStream);
                var filtro = JsonConvert.DeserializeObject<FiltroResumosNFesDTO>(streamReader.ReadToEnd());
                var reader = new ResumoNFeReader();
                var response = reader.ListaResumos(filtro);

                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(response)
                };
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one summary by the id given in the URL.
        /// </summary>
        public ApiResponseDTO ConsultaResumoDeDFe(string sessionId, string idResumo)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var reader = new ResumoNFeReader();
                var response = reader.ConsultaResumo(idResumo.ToInt());

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(response) };
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the last NSU stored for a recipient CNPJ/CPF as a 15-character string.
        /// </summary>
        public ApiResponseDTO ConsultaUltimoNsu(string sessionId, string cnpjCpfDoDestinatario)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                
                var repositorio = new Repositorio();

                var controle = repositorio.ControlesNsu.ConsultaControleNsu(cnpjCpfDoDestinatario);

                // A recipient without a control record gets fifteen zeros, "000000000000000", as
                // its starting point.
                var ultimoNsu = controle == null ? new string('0', 15) : controle.UltimoNsu;
                
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(ultimoNsu) };
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Raises the stored last NSU for a recipient. The body is a JSON array of two strings: the
        /// recipient CNPJ/CPF first, then the NSU.
        /// </summary>
        public ApiResponseDTO SalvaUltimoNsu(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var numeroDoLote = 0;
                var qtdNotasLancadas = 0;

                var streamReader = new StreamReader(inputStream);
                var dados = JsonConvert.DeserializeObject<List<string>>(streamReader.ReadToEnd());
                
                // Reads are positional, so an array with fewer than two items makes the indexer
                // throw. That rolls back and answers 500.
                var cnpj = dados[0];
                var maxNsu = dados[1];
                    
                // A missing control record is created on demand for this recipient.
                var bo = repositorio.ControlesNsu.ConsultaControleNsu(cnpj) 
                         ?? 
                         new ControleNsuBO { CnpjCpfDestinatario = cnpj};
                
                // Keeps a repository already attached to a loaded record, and otherwise attaches
                // the current one.
                bo.Repositorio = bo.Repositorio ?? repositorio;

                // Compared as numbers, so the stored value only moves forward. A stored
                // "000000000001000" with an incoming "1234" becomes "000000000001234", while an
                // incoming "900" changes nothing and nothing is saved.
                if (maxNsu.ToLong() > bo.UltimoNsu.ToLong())
                {
                    bo.UltimoNsu = maxNsu.PadLeft(15, '0');
                    repositorio.ControlesNsu.SalvaControleNsu(bo);
                    repositorio.SubmitChanges();
                }
                
                WorkingUnit.CommitTransaction();

                // The response keeps the two-number shape of SalvaResumosDeDFes; in this method
                // both counters stay at 0.
                var resultado = new List<int> { numeroDoLote, qtdNotasLancadas };

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(resultado) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Applies a batch of DFe records in four steps inside one transaction. Summaries are
        /// created or updated by access key, export registration events are attached to stored
        /// outgoing invoices, every record's NSU is stored as an event if it is new, and the
        /// recipient's last NSU is raised. The response is [records in the batch, applied records
        /// carrying the NFe].
        /// </summary>
        public ApiResponseDTO SalvaResumosDeDFes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                
                var repositorio = new Repositorio();

                var numeroDoLote = 0;
                var qtdNotasLancadas = 0;

                var streamReader = new StreamReader(inputStream);
                var dados = JsonConvert.DeserializeObject<ResumosNFeDTO>(streamReader.ReadToEnd());
                // Export registration events are split off here and handled below; every other
                // record, including those with no event type, goes to the summary step.
                var resumosDTO = dados.Resumos.Where(r => r.TipoDeEvento == null || r.TipoDeEvento != TipoDeEventoNFeVO.AverbacaoDeExportacao.Codigo);

                if (resumosDTO.Any())
                {
                    // Distinct access keys, so the stored summaries can be loaded in one query.
                    var listaDeChavesDeAcesso = resumosDTO.Select(r => r.ChaveDeAcesso).Distinct().ToList();
                    
                    // ToDictionary expects at most one stored summary per access key. A duplicate
                    // key throws ArgumentException, and the whole batch rolls back.
                    var chavesComResumo = listaDeChavesDeAcesso.Any()
                        ? repositorio
                            .ResumosNFes
                            .ListaResumosUsandoChaveDeAcesso(listaDeChavesDeAcesso)
                            .ToDictionary(r => r.ChaveDeAcesso)
                        : new Dictionary<string, ResumoNFeBO>();
                    
                    // Applied in NSU order so that, for one access key, later records are applied
                    // after earlier ones. The sort compares NSU strings, which matches numeric
                    // order for digit strings of equal length.
                    foreach (var r in resumosDTO.OrderBy(r => r.Nsu))
                    {
                        if (chavesComResumo.ContainsKey(r.ChaveDeAcesso))
                        {
                            var resumo = chavesComResumo[r.ChaveDeAcesso];
                            // An older or equal NSU is skipped unless it brings the full NFe. For
                            // example, with a stored NSU of 100, an incoming 90 without the NFe is
                            // ignored, while an incoming 90 with the NFe still updates the
                            // summary.
                            if (r.Nsu.ToLong() <= resumo.Nsu.ToLong() && !r.IsContemNFe) continue;
                            resumo.Atualiza(r);
                        }
                        else
                        {
                            // For an unknown key, a summary is created only from "resNFe" or
                            // "procNFe" records; other schemas for that key are dropped.
                            if (r.TipoDeSchema != "resNFe" && r.TipoDeSchema != "procNFe") continue;
                            var novoResumo = new ResumoNFeBO();
                            novoResumo.Atualiza(r);
                            // Added to the dictionary so that later records with the same key in
                            // this batch update this summary instead of creating another.
                            chavesComResumo.Add(novoResumo.ChaveDeAcesso, novoResumo);
                        }
                        // Counts only records that were applied; skipped records never reach this
                        // line.
                        if (r.IsContemNFe) qtdNotasLancadas++;
                    }
                        
                    // Every summary in the dictionary is saved, including loaded ones that no
                    // record changed.
                    repositorio.ResumosNFes.SalvaResumos(chavesComResumo.Values);
                    repositorio.SubmitChanges();

                    // This "RESUMOS DE NFes" / "INCLUSÃO" entry lists the ids of all those
                    // summaries. Its time is what AutorizaDownloadDeDFes measures the 16-second
                    // wait from.
                    new TransacaoRealizadaService().Salva(sessionId, "RESUMOS DE NFes", "INCLUSÃO", chavesComResumo.Values.Select(r => r.Id));
                }

                #region Averbação de Exportação

                // The complement of the summary filter above: only records whose event type is
                // export registration.
                var averbacoesDeExportacaoDTO = dados.Resumos.Where(r => r.TipoDeEvento != null && r.TipoDeEvento == TipoDeEventoNFeVO.AverbacaoDeExportacao.Codigo).ToList();
                if (averbacoesDeExportacaoDTO.Any())
                {
                    var listaDeChavesDeAcesso = averbacoesDeExportacaoDTO.Select(r => r.ChaveDeAcesso).Distinct().ToList();
                    
                    // Stored outgoing invoices keyed by access key; an event whose key matches no
                    // stored invoice is ignored. Two stored invoices with one key would make
                    // ToDictionary throw.
                    var nfesComChave = repositorio
                            .NotasFiscaisDeSaida
                            .Lista(listaDeChavesDeAcesso)
                            .ToDictionary(n => n.ChaveDeAcesso);

                    foreach (var evento in averbacoesDeExportacaoDTO)
                    {
                        if (nfesComChave.ContainsKey(evento.ChaveDeAcesso))
                        {
                            var nfe = nfesComChave[evento.ChaveDeAcesso];
                            // The same registration sent again (same protocol) is not recorded twice.
                            if (nfe.Eventos.Any(e => e.TipoDeEvento == evento.TipoDeEvento && e.NumeroProtocolo == evento.NumeroDoProtocolo)) continue;
                            // The invoice builds the event from the record, and the event is saved
                            // through the outgoing-invoice repository.
                            var eventoBo = nfe.RegistraAverbacaoDeExportacao(evento);
                            repositorio.NotasFiscaisDeSaida.SalvaEvento(eventoBo);
                        }
                    }

                    // Submitted once for all registrations, and it runs even when every event was
                    // skipped.
                    repositorio.SubmitChanges();
                }

                #endregion

                if (dados.Resumos.Any())
                {
                    var eventos = new List<EventoDFeBO>();

                    // The list of NSUs to look up is built from every record in dados.Resumos,
                    // the same records the loop below walks.
                    var listaDeNsus = dados.Resumos.Select(r => r.Nsu).Distinct().ToList();

                    // The first record's recipient is used for the whole batch, so the NSU lookup
                    // assumes that every record shares one recipient.
                    var identificadorDoDestinatario = dados.Resumos.First().CnpjCpfDestinatario;

                    // Stored events for this recipient keyed by NSU; ToDictionary requires their
                    // NSUs to be unique.
                    var nsusComEvento = listaDeNsus.Any()
                        ? repositorio.EventosDFe.ListaEventos(
                            identificadorDoDestinatario,
                            listaDeNsus)
                        .ToDictionary(e => e.Nsu)
                        : new Dictionary<string, EventoDFeBO>();

                    // Every record, summary or export event alike, becomes an event unless its NSU
                    // is already stored for this recipient.
                    foreach (var r in dados.Resumos)
                    {
                        if (!nsusComEvento.ContainsKey(r.Nsu))
                        {
                            var evento = new EventoDFeBO();
                            evento.Atualiza(r);
                            eventos.Add(evento);
                        }

                        // Counts every record, whether new or not, so the first number returned
                        // equals dados.Resumos.Count.
                        numeroDoLote++;
                    }

                    repositorio.EventosDFe.SalvaEventos(eventos);
                    repositorio.SubmitChanges();
                }

                
                // With an empty Resumos list, this First throws InvalidOperationException. The
                // catch then rolls back and answers 500.
                var cnpj = dados.Resumos.First().CnpjCpfDestinatario;
                
                var bo = repositorio.ControlesNsu.ConsultaControleNsu(cnpj) 
                         ?? 
                         new ControleNsuBO { CnpjCpfDestinatario = cnpj};
                
                bo.Repositorio = bo.Repositorio ?? repositorio;

                // A null stored NSU counts as 0. This is the same forward-only rule as
                // SalvaUltimoNsu, formatted to 15 digits: a MaxNSU of 1234 is stored as
                // "000000000001234".
                if (dados.MaxNSU > (bo.UltimoNsu?.ToLong() ?? 0L))
                {
                    bo.UltimoNsu = dados.MaxNSU.ToString("000000000000000");
                    repositorio.ControlesNsu.SalvaControleNsu(bo);
                    repositorio.SubmitChanges();
                }
                
                WorkingUnit.CommitTransaction();

                // Returns [numeroDoLote, qtdNotasLancadas]; for example, [50, 3] for a batch of 50
                // records in which 3 applied records carried the NFe.
                var resultado = new List<int> { numeroDoLote, qtdNotasLancadas };

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(resultado) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction(); 
                
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a manifestation code on a stored summary and logs it under the name of the
        /// manifestation type.
        /// </summary>
        public ApiResponseDTO RegistraManifestacaoDoDestinatarioDeDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var streamReader = new StreamReader(inputStream);
                var registro = JsonConvert.DeserializeObject<RegistroDeManifestacaoDoDestinatarioDTO>(streamReader.ReadToEnd());

                var resumo = repositorio.ResumosNFes.ConsultaResumo(registro.IdResumo);

                if (resumo == null) throw new Exception("Resumo da NFe não encontrado!");
                
                resumo.RegistraManifestacao(registro.CodigoManifestacao);
                
                repositorio.ResumosNFes.SalvaResumo(resumo);
                repositorio.SubmitChanges();
                
                // The audit text takes its name from resumo.CodigoManifestacao after
                // RegistraManifestacao has run, that is, from the code the summary ended up with.
                new TransacaoRealizadaService().Salva(sessionId, "RESUMOS DE NFes", "MANIFESTAÇÃO DO DESTINATÁRIO", resumo.Id, TipoDeManifestacaoDoDestinatarioVO.Tipo(resumo.CodigoManifestacao).Nome);
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction(); 
                
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        
        /// <summary>
        /// Stores full NFe XMLs sent as a zip inside a JSON envelope. Each entry is parsed, and its
        /// XML text is attached to the summary with the same access key, or used to build a new
        /// summary. Summaries that already hold XML are left untouched.
        /// </summary>
        public ApiResponseDTO ArmazenaXmls(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var desserializador = new NFeDeserializer();

                var streamReader = new StreamReader(inputStream);
                
                var envelope = JsonConvert.DeserializeObject<EnvelopeDTO>(streamReader.ReadToEnd());
                
                // Opens a read-only archive over the envelope's bytes held in memory.
                var zipArchive = new ZipArchive(new MemoryStream(envelope.DadosAsByteArray), ZipArchiveMode.Read, false);

                var notas = new Dictionary<string, TNFeInfNFe>();
                var xmls = new Dictionary<string, string>();

                foreach (var entry in zipArchive.Entries)
                {
                    // Read as UTF-8 with byte-order-mark detection. Only the exact declaration
                    // string shown is removed before parsing, and it is also left out of the
                    // stored XML; a declaration written any other way, for example with single
                    // quotes, stays in the text.
                    var dados = new StreamReader(entry.Open(), Encoding.UTF8, true).ReadToEnd().Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");

                    var nota = desserializador.Deserialize(dados.ToMemoryStream());

                    // Entries that deserialize to anything other than TNFeInfNFe are skipped.
                    if (nota.GetType() != typeof(TNFeInfNFe)) continue;
                        
                    var nfe = nota as TNFeInfNFe;

                    // The access key is the infNFe Id without its "NFe" prefix, so "NFe" followed
                    // by the key's digits becomes just the digits.
                    var chave = nfe.Id.Replace("NFe", "");
                    
                    // If the zip holds the same key twice, the first entry wins.
                    if (notas.ContainsKey(chave)) continue;
                    
                    notas.Add(chave, nfe);
                    xmls.Add(chave, dados);
                }
                
                // Same one-summary-per-key expectation as in SalvaResumosDeDFes: a duplicate key
                // makes ToDictionary throw.
                var resumosDoBanco = repositorio.ResumosNFes.ListaResumosUsandoChaveDeAcesso(notas.Keys).ToDictionary(r => r.ChaveDeAcesso);
                
                var resumosAlterados = new List<ResumoNFeBO>();
                    
                foreach(var nota in notas)
                {
                    if (!xmls.ContainsKey(nota.Key)) continue;
                    
                    var xml = xmls[nota.Key];

                    if (resumosDoBanco.ContainsKey(nota.Key))
                    {
                        var resumo = resumosDoBanco[nota.Key];

                        // A summary that already holds XML is never overwritten.
                        if (!String.IsNullOrWhiteSpace(resumo.ArquivoXml)) continue;
                            
                        resumo.ArquivoXml = xml;
                        // The receipt date is set to the day part of the emission date, as it is
                        // for new summaries below.
                        resumo.DataDoRecebimento = Convert.ToDateTime(nota.Value.ide.dhEmi).Date;
                        resumo.NumeroNotaFiscal = nota.Value.ide.nNF;
                        resumo.SerieNotaFiscal = nota.Value.ide.serie;
                        resumo.InscricaoEstadualDestinatario = nota.Value.dest.IE;
                        resumo.NaturezaDaOperacao = nota.Value.ide.natOp;
                        
                        resumosAlterados.Add(resumo);
                    }
                    else
                    {
                        // A new summary gets NSU fifteen zeros, state Autorizada and manifestation
                        // code 0. The issuer's CNPJ or CPF is filled according to which element
                        // the XML carries. Valor swaps "." for "," and parses with the current
                        // culture, which suits a culture with comma decimals: "1234.56" becomes
                        // "1234,56" and then 1234.56.
                        var resumo = new ResumoNFeBO
                        {
                            Uid = Guid.NewGuid(),
                            Nsu = "000000000000000",
                            ChaveDeAcesso = nota.Key,
                            Cnpj = nota.Value.emit.ItemElementName == ItemChoiceType2.CNPJ ? nota.Value.emit.Item : null,
                            Cpf = nota.Value.emit.ItemElementName == ItemChoiceType2.CPF ? nota.Value.emit.Item : null,
                            RazaoSocial = nota.Value.emit.xNome,
                            InscricaoEstadual = nota.Value.emit.IE,
                            DataDeEmissao = Convert.ToDateTime(nota.Value.ide.dhEmi).Date,
                            TipoDeOperacao = (int) nota.Value.ide.tpNF,
                            Valor = Convert.ToDecimal(nota.Value.total.ICMSTot.vNF.Replace(".", ",")),
                            DigestValue = null,
                            DataDoRecebimento = Convert.ToDateTime(nota.Value.ide.dhEmi).Date,
                            SituacaoNFe = SituacaoNFeVO.Autorizada.Codigo,
                            CodigoManifestacao = 0,
                            CnpjCpfDestinatario = nota.Value.dest.Item,
                            ArquivoXml = xml,
                            NumeroNotaFiscal = nota.Value.ide.nNF,
                            SerieNotaFiscal = nota.Value.ide.serie,
                            InscricaoEstadualDestinatario = nota.Value.dest.IE,
                            NaturezaDaOperacao = nota.Value.ide.natOp
                        };
                            
                        resumosDoBanco.Add(resumo.ChaveDeAcesso, resumo);

                        resumosAlterados.Add(resumo);
                    }
                }

                // Saved and submitted only when at least one summary was changed or created.
                if (resumosAlterados.Any())
                {
                    repositorio.ResumosNFes.SalvaResumos(resumosAlterados);
                    repositorio.SubmitChanges();
                }
                
                if (resumosAlterados.Any())
                {
                    // Writes one audit entry with object id 0, not tied to any single summary,
                    // whenever anything was stored.
                    new TransacaoRealizadaService().Salva(sessionId, "RESUMOS DE NFes", "ARMAZENAMENTO DE XML", 0);
                }
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction(); 
                
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the missing NSUs for a company as computed by EventoDFeReader; the company id
        /// comes from the URL.
        /// </summary>
        public ApiResponseDTO ListaNsusAusentes(string sessionId, string idEmpresa)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var nsusAusentes = new EventoDFeReader().ListaNsusAusentes(idEmpresa.ToInt());

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(nsusAusentes) };
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Dates stay nullable here, unlike in the purchase-order period listing, so the reader
        /// receives whatever ToDateTime yields, null included. The two flags are converted with
        /// ToBool.
        /// </summary>
        public ApiResponseDTO ListaNotasFiscaisDeEntrada(
            string sessionId, 
            string dataDeEntradaInicial, 
            string dataDeEntradaFinal, 
            string lancadasEmContasAPagar, 
            string naoLancadasEmContasAPagar)
        {
            SessionController.ValidateSession(sessionId);
            
            try
            {
                WorkingUnit.Init(sessionId);

                var inicial = dataDeEntradaInicial.ToDateTime();
                var final = dataDeEntradaFinal.ToDateTime();
                var lancados = lancadasEmContasAPagar.ToBool();
                var naoLancados = naoLancadasEmContasAPagar.ToBool();

                var result = new NotasFiscaisDeEntradaReader().ListaNotas(inicial, final, lancados, naoLancados);

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(result) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The body is an ArgumentosParaBuscaDTO, passed whole to the argument overload of
        /// ListaNotas.
        /// </summary>
        public ApiResponseDTO ListaNotasFiscaisDeEntradaContendo(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var streamReader = new StreamReader(inputStream);
                var argumentos = JsonConvert.DeserializeObject<ArgumentosParaBuscaDTO>(streamReader.ReadToEnd());
                
                var result = new NotasFiscaisDeEntradaReader().ListaNotas(argumentos);
                
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(result) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The saving logic lives in NotaFiscalDeCompraService; this method adds the transaction,
        /// the audit entry and the response. The audit uses the returned identifier's Id, so a new
        /// invoice is logged with its stored id.
        /// </summary>
        public ApiResponseDTO SalvaNotaFiscalDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                
                var repositorio = new Repositorio();
                
                var streamReader = new StreamReader(inputStream);
                var notaDTO = JsonConvert.DeserializeObject<NotaFiscalDeCompraDTO>(streamReader.ReadToEnd());

                var service = new NotaFiscalDeCompraService(repositorio);
                var identificadorNota = service.SalvaNota(notaDTO);

                var transacao = notaDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";
                
                new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE FORNECEDORES", transacao, identificadorNota.Id);
                
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(identificadorNota) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Removes one integration of an incoming invoice, along with records it produced depending
        /// on its type. For an advance write-off these are the advance's accounting entries and the
        /// advance itself; for a payable, the payable, if it is unpaid and not shared with other
        /// invoices.
        /// </summary>
        public ApiResponseDTO ExcluiIntegracaoDeNotaFiscalDeEntrada(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                
                var repositorio = new Repositorio();
                
                var streamReader = new StreamReader(inputStream);
                var exclusao = JsonConvert.DeserializeObject<ExclusaoDTO>(streamReader.ReadToEnd());

                // Only the first id of the exclusion is used; an empty Ids list makes First throw,
                // and the call fails.
                var idIntegracao = exclusao.Ids.First();

                var integracao = repositorio.IntegracoesDeNotasFiscaisDeFornecedores.ConsultaIntegracao(idIntegracao);
                
                if (integracao == null) throw new Exception("Integração não encontrada!");

                integracao.Repositorio = repositorio;
                
                // For an advance write-off with an object id, the "Adiantamento" accounting
                // entries are deleted before the advance. A missing advance is tolerated, and then
                // nothing is deleted for it.
                if (integracao.IdObjeto > 0 && integracao.TipoDeIntegracao == "BAIXA DE ADIANTAMENTO")
                {
                    var adiantamento = repositorio.AdiantamentosAFornecedores.Consulta(integracao.IdObjeto);
                    
                    if (adiantamento != null)
                    {
                        adiantamento.Repositorio = repositorio;
                        repositorio.LancamentosContabeis.Exclui("Adiantamento", adiantamento.Id);
                        repositorio.AdiantamentosAFornecedores.Exclui(adiantamento.Id);
                    }
                }

                ContaAPagarBO contaAPagar = null;
                
                // A payable with any payment blocks the whole deletion. For example, a payable
                // linked to invoices 10 and 11 survives removal of invoice 10's integration, while
                // one linked only to invoice 10 is deleted with it.
                if (integracao.TipoDeIntegracao == "CONTA A PAGAR")
                {
                    contaAPagar = repositorio.ContasAPagar.Consulta(integracao.IdObjeto);

                    if (contaAPagar == null) throw new Exception("Conta a pagar não encontrada!");
                    
                    contaAPagar.Repositorio = repositorio;

                    if (contaAPagar.Pagamentos.Any()) throw new Exception("Operação não permitida para títulos pagos!");
                    
                    // Só exclui a conta a pagar caso a mesma não esteja associada a outras notas
                    if (repositorio.IntegracoesDeNotasFiscaisDeFornecedores.ListaIntegracoesDaContaAPagar(contaAPagar.Id).All(i => i.IdNotaFiscal == integracao.IdNotaFiscal))
                        repositorio.ContasAPagar.ExcluiContaAPagar(contaAPagar.Id);
                }
                
                // Once the checks above pass, the integration itself is deleted whatever its type.
                repositorio.IntegracoesDeNotasFiscaisDeFornecedores.ExcluiIntegracao(idIntegracao);

                repositorio.SubmitChanges();

                // With no payable involved, only the invoice gets an audit entry; otherwise the
                // payable also gets one, with a readable description.
                if (contaAPagar == null)
                {
                    new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE FORNECEDORES", "EXCLUSÃO DE CONTA A PAGAR", integracao.IdNotaFiscal, exclusao.Justificativa?.Texto);
                }
                else
                {
                    // The description lines hold issue and due dates as dd/MM/yyyy and the
                    // supplier name. They add document, installment and notes when present, the
                    // principal with two decimals, the interest provision only when above 0, and
                    // the justification when given.
                    var descricao = new StringBuilder();
                    
                    descricao.Clear();
                    descricao.AppendLine($"Emissão: {contaAPagar.DataEmissao:dd/MM/yyyy}");
                    descricao.AppendLine($"Vencimento: {contaAPagar.DataVencimento:dd/MM/yyyy}");
                    descricao.AppendLine($"Fornecedor: {contaAPagar.Fornecedor.Nome}");
                    if (!String.IsNullOrWhiteSpace(contaAPagar.NumeroDocumento)) descricao.AppendLine($"Documento: {contaAPagar.NumeroDocumento}");
                    if (!String.IsNullOrWhiteSpace(contaAPagar.NumeroParcela)) descricao.AppendLine($"Parcela: {contaAPagar.NumeroParcela}");
                    if (!String.IsNullOrWhiteSpace(contaAPagar.Observacoes)) descricao.AppendLine($"Observações: {contaAPagar.Observacoes}");
                    descricao.AppendLine($"Valor principal: {contaAPagar.ValorPrincipal:#,##0.00}");
                    if (contaAPagar.ValorDosJurosProvisionados > 0) descricao.AppendLine($"Provisão de juros: {contaAPagar.ValorDosJurosProvisionados:#,##0.00}");
                    
                    if (!String.IsNullOrWhiteSpace(exclusao.Justificativa?.Texto)) descricao.AppendLine("Justificativa: " + exclusao.Justificativa.Texto);
                    
                    new TransacaoRealizadaService().Salva(sessionId, "CONTAS A PAGAR", "EXCLUSÃO", contaAPagar.Id, descricao.ToString());
                    new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE FORNECEDORES", "EXCLUSÃO DE CONTA A PAGAR", integracao.IdNotaFiscal, exclusao.Justificativa?.Texto);
                }
                
                WorkingUnit.CommitTransaction();
                
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// All four ids and the limit date are needed; a date that ToDateTime returns as null makes
        /// .Value throw, which comes back as a failure.
        /// </summary>
        public ApiResponseDTO ListaCuponsFiscaisNaoAcobertados(
            string sessionId, 
            string idEmpresa, 
            string idFornecedor, 
            string dataLimite, 
            string idNota)
        {
            SessionController.ValidateSession(sessionId);
            
            try
            {
                WorkingUnit.Init(sessionId);

                var result = 
                    new NotasFiscaisDeEntradaReader()
                        .ListaCuponsFiscaisNaoAcobertados(
                            idEmpresa.ToInt(), 
                            idFornecedor.ToInt(), 
                            dataLimite.ToDateTime().Value,
                            idNota.ToInt());

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(result)};
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Makes sure the two system parameters used to file invoice XMLs point at real records,
        /// creating the folder or document type the first time, and returns both parameters.
        /// </summary>
        public ApiResponseDTO ConsultaParametrosParaArquivamentoDeNotas(string sessionId)
        {
            try
            {
                // Session validation sits inside the try here, so its exception becomes a failure
                // response, and FinalizeWork still runs.
                SessionController.ValidateSession(sessionId);
                
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();
                
                var idPasta = repositorio.ParametrosDeSistema.ConsultaParametro("ID_PASTA_ANEXOS");
                
                // A missing parameter row is an error; only a stored value of 0 triggers creation.
                if (idPasta == null) throw new Exception("Parâmetro para arquivamento de xml não encontrado!");

                idPasta.Repositorio = idPasta.Repositorio ?? repositorio;
                
                // A value of 0 means there is no folder yet. One named "Notas Fiscais de Entrada"
                // is created with access granted to the session user, submitted, and its Id is
                // then written into the parameter.
                if (idPasta.ValorAsInt == 0)
                {
                    var pasta = new PastaBO { Nome = "Notas Fiscais de Entrada" };

                    var permissao = new PastaBO.PermissaoBO { Autorizado = true, IdUsuario = usuario.Id };

                    pasta.AdicionaPermissao(permissao);

                    repositorio.Pastas.Salva(pasta);

                    repositorio.SubmitChanges();

                    idPasta.Valor = pasta.Id.ToString();

                    repositorio.ParametrosDeSistema.SalvaParametro(idPasta);

                    repositorio.SubmitChanges();
                }

                var idTipoDeDocumento = repositorio.ParametrosDeSistema.ConsultaParametro("ID_TIPO_DE_DOCUMENTO_NOTA_XML");
                
                if (idTipoDeDocumento == null) throw new Exception("Parâmetro para arquivamento de xml não encontrado!");
                
                idTipoDeDocumento.Repositorio = idTipoDeDocumento.Repositorio ?? repositorio;

                // The same happens for the document type, which is saved through
                // TipoDeDocumentoManager rather than the repository before its Id is written into
                // the parameter.
                if (idTipoDeDocumento.ValorAsInt == 0)
                {
                    var tipoDeDocumento = new TipoDeDocumento { Tipo = "NOTA FISCAL XML" };

                    new TipoDeDocumentoManager().Salva(tipoDeDocumento);

                    idTipoDeDocumento.Valor = tipoDeDocumento.Id.ToString();

                    repositorio.ParametrosDeSistema.SalvaParametro(idTipoDeDocumento);

                    repositorio.SubmitChanges();
                }

                // Both parameters are returned with their current Valor and TimeStamp, read after
                // any update above.
                var result = new List<ParametroDeSistemaDTO>
                {
                    new ParametroDeSistemaDTO { Descricao = idPasta.Descricao, Id = idPasta.Id, Nome = idPasta.Nome, Valor = idPasta.Valor, Protegido = idPasta.Protegido, TimeStamp = idPasta.TimeStamp},
                    new ParametroDeSistemaDTO { Descricao = idTipoDeDocumento.Descricao, Id = idTipoDeDocumento.Id, Nome = idTipoDeDocumento.Nome, Valor = idTipoDeDocumento.Valor, Protegido = idTipoDeDocumento.Protegido, TimeStamp = idTipoDeDocumento.TimeStamp}
                };
                
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(result) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();
                
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Two flags select freight still to settle and freight already settled; both are converted
        /// with ToBool.
        /// </summary>
        public ApiResponseDTO ListaFretesDeCompras(string sessionId, string incluirFretesALiquidar, string incluirFretesLiquidados)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var result = 
                    new FretesDeComprasReader()
                        .ListaFretes(incluirFretesALiquidar.ToBool(), incluirFretesLiquidados.ToBool());
                
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(result) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists freight by a JSON array of ids sent in the body.
        /// </summary>
        public ApiResponseDTO ListaFretesDeComprasIdentificados(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                
                var streamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(streamReader.ReadToEnd());
                
                var result = new FretesDeComprasReader().ListaFretes(ids);

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(result) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The body is an EquivalenciasDeFornecedorPorClasseEValorRequest; its supplier, class and
        /// values reach the reader unchanged.
        /// </summary>
        public ApiResponseDTO ListaEquivalenciasDeFornecedorPorClasseEValor(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                
                var streamReader = new StreamReader(inputStream);
                var request = JsonConvert.DeserializeObject<EquivalenciasDeFornecedorPorClasseEValorRequest>(streamReader.ReadToEnd());
                
                var result = new EquivalenciaFornecedorReader().ListaEquivalencias(request.IdFornecedor, request.Classe, request.Valores);

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(result) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Saves a service measurement. When the saved measurement is pending, an approval request
        /// is also created for it under the purchase order's company.
        /// </summary>
        public ApiResponseDTO SalvaMedicaoDeServico(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                
                // The user is taken straight from the session object, not from the repository as
                // in the order operations.
                var usuario = SessionController.GetSession(sessionId).Usuario;

                var streamReader = new StreamReader(inputStream);
                var dto = JsonConvert.DeserializeObject<MedicaoDeServicoDTO>(streamReader.ReadToEnd());
                var transacao = dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";

                var bo = dto.Id == 0 ? new MedicaoDeServicoBO() : repositorio.MedicoesDeServicos.ConsultaMedicao(dto.Id);
                
                if (bo == null) throw new Exception("Medição não encontrada!");
                
                bo.Repositorio = repositorio;
                
                bo.Atualiza(dto);
                
                repositorio.MedicoesDeServicos.SalvaMedicao(bo);

                repositorio.SubmitChanges();

                // IsPendente is read after Atualiza and the save, so it reflects the updated
                // measurement.
                if (bo.IsPendente)
                {
                    var ordem = repositorio.OrdensDeCompras.Consulta(dto.IdOrdemDeCompra);

                    if (ordem == null) throw new Exception("Ordem de compra não encontrada!");

                    ordem.Repositorio = repositorio;

                    // The DTO is refreshed with the stored Id and TimeStamp before it goes into
                    // the approval, so the approval carries the saved measurement, a new one
                    // included.
                    dto.Id = bo.Id;
                    dto.TimeStamp = bo.TimeStamp;
                    var aprovacao = new AprovacaoBuilder().GeraMedicaoAcimaDaContratada(ordem.IdEmpresa, usuario.Id, bo.Id, dto);
                    
                    repositorio.Aprovacoes.IncluiAprovacao(aprovacao);

                    repositorio.SubmitChanges();
                }

                new TransacaoRealizadaService().Salva(sessionId, "MEDIÇÕES DE SERVIÇOS", transacao, bo.Id);
                
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(bo.Identificador) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaMedicaoDeServico(string sessionId, string idMedicao)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var medicao = new MedicaoDeServicoReader().ConsultaMedicao(idMedicao.ToInt());
                
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(medicao) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes a batch of measurements. The whole batch is blocked if any id is missing or any
        /// measurement is already linked to incoming invoice items.
        /// </summary>
        public ApiResponseDTO ExcluiMedicoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var streamReader = new StreamReader(inputStream);
                var ids = JsonConvert.DeserializeObject<List<int>>(streamReader.ReadToEnd());

                // The checks read through MedicaoDeServicoReader, while the deletion itself goes
                // through the repository.
                var medicoes = new MedicaoDeServicoReader().ListaMedicoes(ids);
                
                if (medicoes.Count != ids.Count) throw new Exception("Medição não encontrada!");

                if (medicoes.Any(m => m.ItensDeNotasFiscais.Any()))
                    throw new Exception("Operação não permitida para medições já associadas a notas fiscais de entrada!");
                
                repositorio.MedicoesDeServicos.ExcluiMedicoes(ids);
                repositorio.SubmitChanges();
                
                new TransacaoRealizadaService().Salva(sessionId, "MEDIÇÕES DE SERVIÇOS", "EXCLUSÃO", ids.ToArray());
                
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Saves a freight document and rebuilds what is derived from it: its accounting entry and
        /// its delivery against a purchase order item.
        /// </summary>
        public ApiResponseDTO SalvaConhecimentoDeTransporte(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var streamReader = new StreamReader(inputStream);
                var conhecimentoDto = JsonConvert.DeserializeObject<ConhecimentoDeTransporteDTO>(streamReader.ReadToEnd());
                
                var conhecimentoBo = conhecimentoDto.Id == 0 
                    ? new ConhecimentoDeTransporteBO() 
                    : repositorio.ConhecimentosDeTransporte.ConsultaConhecimento(conhecimentoDto.Id);
                    
                if (conhecimentoBo == null) throw new Exception("Conhecimento de transporte não encontrado!");

                conhecimentoBo.Repositorio = repositorio;
                    
                conhecimentoBo.Atualiza(conhecimentoDto);

                repositorio.ConhecimentosDeTransporte.SalvaConhecimento(conhecimentoBo);

                // The first submit writes the document before the accounting entry and the
                // delivery are built from it.
                repositorio.SubmitChanges();

                // On edit, the previous "FreteDeCompra" entries for this document are deleted so
                // that the new entry replaces them rather than adding to them.
                if (conhecimentoDto.Id > 0)
                {
                    repositorio.LancamentosContabeis.Exclui("FreteDeCompra", conhecimentoBo.Id);
                } 
                
                // Contabiliza builds the entry from the classification sent in the DTO, and Valida
                // checks it before it is saved.
                var lancamento = conhecimentoBo.Contabiliza(conhecimentoDto.ClassificacaoContabil);
                
                lancamento.Valida();

                repositorio.LancamentosContabeis.Salva(lancamento);

                repositorio.SubmitChanges();

                // This document's deliveries are removed and regenerated on every save, so an edit
                // does not keep the old delivery.
                repositorio.EntregasDeCompras.ExcluiEntregasDoConhecimentoDeTransporte(conhecimentoBo.Id);

                var entrega = conhecimentoBo.GeraEntrega();

                if (entrega != null)
                {
                    repositorio.EntregasDeCompras.Salva(entrega);

                    repositorio.SubmitChanges();
                
                    // The delivered quantity is validated only after the new delivery has been
                    // submitted; an exception here sends the document, the entry and the delivery
                    // to the same rollback.
                    entrega.ItemDeOrdemDeCompra.ValidaQuantidadeEntregue();
                }

                var transacao = conhecimentoDto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";
                
                new TransacaoRealizadaService().Salva(sessionId, "CONHECIMENTOS DE TRANSPORTE", transacao, conhecimentoBo.Id);
                
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(conhecimentoBo.Identificador) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the tree of quotation maps as the reader builds it.
        /// </summary>
        public ApiResponseDTO ListaArvoreDeMapasDeCotacoes(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var arvore = new MapasDeCotacoesReader().ListaArvore();

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(arvore), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists maps of one year, with the year taken from the URL via ToInt.
        /// </summary>
        public ApiResponseDTO ListaMapasDeCotacoesDoAno(string sessionId, string ano)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var mapas = new MapasDeCotacoesReader().ListaMapasDoAno(ano.ToInt());

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(mapas), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists maps of one month, with year and month taken from the URL, both via ToInt.
        /// </summary>
        public ApiResponseDTO ListaMapasDeCotacoesDoMes(string sessionId, string ano, string mes)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var mapas = new MapasDeCotacoesReader().ListaMapasDoMes(ano.ToInt(), mes.ToInt());

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(mapas), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaMapaDeCotacoes(string sessionId, string idMapa)
        {
            SessionController.ValidateSession(sessionId);
            
            try
            {
                WorkingUnit.Init(sessionId);

                var mapa = new MapaDeCotacoesReader().ConsultaMapa(idMapa.ToInt());

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(mapa), IsSucesso = true };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a quotation map from its DTO; an Id of 0 means a new map.
        /// </summary>
        public ApiResponseDTO SalvaMapaDeCotacoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            
            try
            {
                WorkingUnit.Init(sessionId);
                
                var repositorio = new Repositorio();
                
                var streamReader = new StreamReader(inputStream);
                var dto = JsonConvert.DeserializeObject<MapaDeCotacoesDTO>(streamReader.ReadToEnd());
                
                var bo = dto.Id == 0 ? new MapaDeCotacoesBO() : repositorio.MapasDeCotacoes.ConsultaMapa(dto.Id);
                
                if (bo == null) throw new Exception("Mapa não encontrado!");

                bo.Repositorio = repositorio;
                
                bo.Atualiza(dto);
                
                repositorio.MapasDeCotacoes.SalvaMapa(bo);
                repositorio.SubmitChanges();
                
                var transacao = dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";
                
                new TransacaoRealizadaService().Salva(sessionId, "MAPAS DE COTAÇÕES", transacao, bo.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(bo.Identificador) };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes a map by id; the body is a bare JSON number, and the audit entry logs that id.
        /// </summary>
        public ApiResponseDTO ExcluiMapaDeCotacoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            
            try
            {
                WorkingUnit.Init(sessionId);
                
                var repositorio = new Repositorio();
                
                var streamReader = new StreamReader(inputStream);
                var id = JsonConvert.DeserializeObject<int>(streamReader.ReadToEnd());

                repositorio.MapasDeCotacoes.ExcluiMapa(id);
                
                repositorio.SubmitChanges();
                
                new TransacaoRealizadaService().Salva(sessionId, "MAPAS DE COTAÇÕES", "EXCLUSÃO", id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds a purchase order from a quotation map for one supplier and returns it serialized.
        /// Nothing is submitted here, so this call does not store the order.
        /// </summary>
        public ApiResponseDTO GeraOrdemDeCompra(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var repositorio = new Repositorio();
                
                var streamReader = new StreamReader(inputStream);
                var dto = JsonConvert.DeserializeObject<MapaDeCotacoesDTO.FornecedorDTO>(streamReader.ReadToEnd());

                var bo = repositorio.MapasDeCotacoes.ConsultaMapa(dto.IdMapa);
                
                // The id of the missing map is included in the message.
                if (bo == null) throw new Exception($"Mapa de cotações {dto.IdMapa} não encontrado!");
                
                bo.Repositorio = repositorio;
                
                var ordemDeCompra = bo.GeraOrdemDeCompra(dto.IdFornecedor);
                
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(ordemDeCompra) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Both dates are required, with the same .Value rule as the purchase-order period listing.
        /// </summary>
        public ApiResponseDTO ListaComprasFrotas(string sessionId, string dataInicial, string dataFinal)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var response = new ComprasFrotasReader().ListaCompras(dataInicial.ToDateTime().Value, dataFinal.ToDateTime().Value);

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(response) };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = ex.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
