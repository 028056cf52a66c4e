/*
 * Serves the sales web API. It covers grain contracts, delivery confirmations, outgoing invoices
 * and their NF-e lifecycle at Sefaz, operation natures, freight, sales orders, invoices (faturas),
 * MDF-e manifests, CT-e documents and tax lookup tables. Each endpoint validates the session id,
 * binds the unit of work with WorkingUnit.Init and releases it with WorkingUnit.FinalizeWork in a
 * finally block. Read endpoints pass the request to a reader and return the result serialized to
 * JSON inside ApiResponseDTO.Dados. Write endpoints open a transaction, change domain objects
 * through one Repositorio, call SubmitChanges after each stage, write an audit record through
 * TransacaoRealizadaService and then commit. The NF-e endpoints share private helpers that check a
 * note's state, open the emitter's certificate from a vault and turn Sefaz status codes into a
 * RetornoSefazDTO.
 */
using BusinessObjects.service;
using Constants.VO;
using DataAccess.Cache;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Evento;
using Domain.Financeiro;
using Domain.IRPF;
using Domain.Vendas;
using VeldeVik.localServices;
using GRNFe.Conector;
using Infra;
using Infra.TypeExtension;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Activation;
using static DataTransfer.DTO.NotaFiscalDeSaidaDTO;

namespace VeldeVik.services
{
    /// <summary>
    /// Required compatibility mode makes WCF run this service inside the ASP.NET pipeline. The host
    /// must therefore enable ASP.NET compatibility, or the service fails to activate.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class VendasAPIService : IVendasAPIService
    {

        #region Contratos

        /// <summary>
        /// Returns the contracts of one agricultural year. The year id arrives as route text and is
        /// converted with ToInt. The reader's result is serialized to JSON, so the client receives
        /// a JSON string nested inside the JSON response; this double encoding is used by every
        /// endpoint here.
        /// </summary>
        public ApiResponseDTO ListaContratosDoAno(string sessionId, string idAnoAgricola)
        {
            // The session check runs before the try. If it throws, the exception leaves the method
            // without an error response being built and without FinalizeWork running for a unit of
            // work that was never initialized.
            SessionController.ValidateSession(sessionId);
            try
            {
                // Init must come before any reader or Repositorio is constructed, because they are
                // created after it within the same unit of work. The finally block releases that
                // unit even when the reader throws.
                WorkingUnit.Init(sessionId);
                var contratos = new ContratosDeVendaDeGraosReader().ListaContratosDoAno(idAnoAgricola.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(contratos), IsSucesso = true };
            }
            catch (Exception e)
            {
                // Any failure, including a text id that ToInt cannot convert, becomes IsSucesso
                // false carrying only the exception message; the stack trace is not returned.
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists a client's contracts. The four text ids are converted with ToInt and passed in the
        /// order company, client, year, stock item. This endpoint uses
        /// ContratoDeVendaDeGraosReader, while the yearly list uses ContratosDeVendaDeGraosReader.
        /// </summary>
        public ApiResponseDTO ListaContratosDoCliente(string sessionId, string idEmpresa, string idCliente, string idAnoAgricola, string idItemDeEstoque)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var contratos = new ContratoDeVendaDeGraosReader().ListaContratos(idEmpresa.ToInt(), idCliente.ToInt(), idAnoAgricola.ToInt(), idItemDeEstoque.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(contratos), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists contracts whose delivery is authorized for a stock item, client and year. The
        /// parameters reach the reader in the same order as they appear in the signature.
        /// </summary>
        public ApiResponseDTO ListaContratosComEntregaAutorizada(string sessionId, string idItemDeEstoque, string idCliente, string idAnoAgricola)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var contratos = new ContratoDeVendaDeGraosReader().ListaContratosComEntregaAutorizada(idItemDeEstoque.ToInt(), idCliente.ToInt(), idAnoAgricola.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(contratos), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists the contracts of one company and client pair, with no year or item filter.
        /// </summary>
        public ApiResponseDTO ListaContratosDaEmpresaECliente(string sessionId, string idEmpresa, string idCliente)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var contratos = new ContratoDeVendaDeGraosReader().ListaContratosDaEmpresaECliente(idEmpresa.ToInt(), idCliente.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(contratos), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion

        #region Comprovantes de entrega

        /// <summary>
        /// Takes the filter as a JSON body instead of route parameters. The body is read to its end
        /// and deserialized into FiltroDeConfirmacoesDeEntregaDTO. Malformed JSON throws inside the
        /// try and comes back as the error message.
        /// </summary>
        public ApiResponseDTO ListaConfirmacoesDeEntrega(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeConfirmacoesDeEntregaDTO>(new StreamReader(inputStream).ReadToEnd());
                var dto = new ConfirmacoesDeEntregaReader().ListaConfirmacoes(filtro);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(dto), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion

        #region Notas Fiscais de Saída

        /// <summary>
        /// Lists outgoing invoices matching a JSON filter. It follows the same body-reading pattern
        /// as the delivery confirmation list.
        /// </summary>
        public ApiResponseDTO ListaNotasFiscaisDeSaida(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeNotasFiscaisDeSaidaDTO>(new StreamReader(inputStream).ReadToEnd());
                var dto = new NotasFiscaisDeSaidaReader().ListaNotas(filtro);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(dto), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates an outgoing invoice in a single transaction. For an existing note it
        /// first removes the accounting entries and stock movements that the previous save
        /// generated. It then rebuilds the note from the DTO, validates it, saves it, and
        /// regenerates approvals, stock effects, accounting entries and receivable forecast
        /// settlement from the saved state. The response echoes the DTO with the note's Id and
        /// TimeStamp filled in.
        /// </summary>
        public ApiResponseDTO SalvaNotaFiscalDeSaida(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            // These three variables are declared before the try because later code outside it
            // needs them. The finally block releases the locked card keys, and the events are
            // published only after the commit.
            List<EventoBO> eventos = null;
            var lockControl = new FichaDeEstoqueLockControl();
            List<FichaDeEstoqueBO.Chave> chaves = null;
            try
            {
                WorkingUnit.Init(sessionId);
                // Every stage below calls SubmitChanges inside this one transaction. An exception
                // at any stage rolls back all of them, including the deletion of the previous
                // entries.
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var usuario = SessionController.GetSession(sessionId).Usuario;
                var dto = JsonConvert.DeserializeObject<NotaFiscalDeSaidaDTO>(new StreamReader(inputStream).ReadToEnd());

                #region Exclusão de lançamentos contábeis

                // When the note already exists, the entries from its earlier save are removed so
                // they can be rebuilt. The main invoice entry passes ValidaAnoAgricola before it
                // is deleted, and a failure there stops the whole save. The stock-release and
                // direct-shipment entries are deleted by note id without that check.
                if (dto.Id > 0)
                {
                    var lancamentoDeNf = repositorio.LancamentosContabeis.Consulta("Nota Fiscal de Saída", dto.Id);
                    if (lancamentoDeNf != null)
                    {
                        // The repository is attached to the loaded entry before it is validated.
                        // Every domain object loaded in this service gets the same treatment.
                        lancamentoDeNf.Repositorio = repositorio;
                        lancamentoDeNf.ValidaAnoAgricola();
                        repositorio.LancamentosContabeis.Exclui("Nota Fiscal de Saída", dto.Id);
                    }

                    repositorio.LancamentosContabeis.Exclui("Baixa de Estoque NF Saída", dto.Id);
                    repositorio.LancamentosContabeis.Exclui("Embarque Direto NF Saída", dto.Id);
                }

                #endregion

                #region Exclusão de movimentos de estoque

                if (dto.Id > 0)
                {
                    // The note's previous stock movements are deleted and submitted before the
                    // note is reloaded. Movements regenerated later therefore do not sit beside
                    // the old ones.
                    repositorio.MovimentosDeEstoque.ExcluiMovimentos("Nota Fiscal de Saída", dto.Id);
                    repositorio.SubmitChanges();
                }

                #endregion

                // IdInscricaoEstadual.Value throws InvalidOperationException when the DTO carries
                // no registration, and that message is returned to the client.
                var inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta(dto.IdInscricaoEstadual.Value);
                if (inscricaoEstadual == null)
                    throw new Exception("Inscrição estadual não encontrada!");
                inscricaoEstadual.Repositorio = repositorio;

                #region Autonumeração da nota fiscal

                // Only new notes are numbered here, and only when the registration numbers notes
                // automatically. The new number is the last note number plus one, so a last note
                // of 1523 gives "1524". An existing note, or a registration with manual numbering,
                // keeps the number sent in the DTO.
                if (dto.Id == 0 && inscricaoEstadual.IsNumeracaoAutomatica)
                    dto.NumeroNotaFiscal = (repositorio.NotasFiscaisDeSaida.ConsultaNumeroDaUltimaNota(inscricaoEstadual.Id) + 1).ToString();

                #endregion

                // An Id of 0 builds a new note; any other Id is loaded. An Id that is not found
                // gives null and the error below.
                var nota = dto.Id == 0 ? new NotaFiscalDeSaidaBO() : repositorio.NotasFiscaisDeSaida.Consulta(dto.Id);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                // Atualiza copies the DTO onto the note. The note then validates itself, and the
                // return-balance validator checks it against stored data. Both checks run before
                // anything is saved, so a failing note leaves no trace.
                nota.Atualiza(dto);
                nota.Valida();
                new SaldoDeDevolucaoValidator(repositorio).Valida(nota);

                // This SubmitChanges gives a new note its Id. The approval request, the audit
                // record, the stock keys and the response all read that Id afterwards.
                repositorio.NotasFiscaisDeSaida.Salva(nota);
                repositorio.SubmitChanges();

                #region Aprovação de alteração de vencimento

                // A due-date change creates an approval request instead of being applied directly.
                // A second request is refused while another one for the same note is still
                // pending. It is filed once the note is saved, so a new note's request names the
                // note and its company.
                if (dto.AlteracaoDeDuplicatas != null)
                {
                    var solicitacoesPendentes = repositorio.Aprovacoes.ListaAprovacoesPendentes(OperacaoAAprovarVO.AlteracaoDeDuplicatasDeNFDeVenda.Codigo, nota.Id);
                    if (solicitacoesPendentes.Any())
                        throw new Exception("Alteração de vencimento não permitida porque há outra solicitação pendente para o mesmo documento!");

                    // IdOrigem is overwritten with the saved note's Id, whatever the client sent.
                    // This is what lets a brand-new note receive an approval request.
                    dto.AlteracaoDeDuplicatas.IdOrigem = nota.Id;
                    var aprovacao = new AprovacaoBuilder().GeraAlteracaoDeDuplicatasDeNFDeVenda(nota.IdEmpresa, usuario.Id, dto.AlteracaoDeDuplicatas);
                    repositorio.Aprovacoes.IncluiAprovacao(aprovacao);
                    repositorio.SubmitChanges();
                }

                #endregion

                // Items that name a storage location drive the stock cards. Items without IdItem
                // are skipped. The others are grouped by location, item and lot so each card key
                // appears only once; for example, two items for the same product, location and lot
                // produce a single key.
                if (nota.ItensComIndicacaoDeLocalDeArmazenagem.Any())
                {
                    chaves = nota.ItensComIndicacaoDeLocalDeArmazenagem
                        .Where(i => i.IdItem.HasValue)
                        .GroupBy(i => new { IdLocal = i.IdLocalDeArmazenagem.Value, IdItem = i.IdItem.Value, i.IdLote })
                        .Select(grupo => new FichaDeEstoqueBO.Chave
                        {
                            IdLocalDeArmazenagem = grupo.Key.IdLocal,
                            IdItemDeEstoque = grupo.Key.IdItem,
                            IdLote = grupo.Key.IdLote
                        })
                        .ToList();

                    // All cards are locked before they are read, so a concurrent save touching the
                    // same cards fails here instead of reading them. If any card is held, the save
                    // throws a retry message and the transaction rolls back.
                    if (!lockControl.BloqueiaFichas(chaves))
                        throw new Exception("Ficha(s) de estoque em uso. Aguarde alguns segundos e tente novamente!");

                    // The cards are read as of the note's departure date and passed to Associa
                    // before they are changed. SalvaFichas then writes them through the same
                    // repository.
                    var fichas = repositorio.FichasDeEstoque.ListaFichas(chaves, nota.DataDeSaida);
                    repositorio.Associa(fichas);

                    // A note with IsSaida debits the cards and produces events. Any other note
                    // generates entry movements in stock and then the accounting entry for those
                    // entries.
                    if (nota.IsSaida)
                    {
                        eventos = nota.GeraSaidasDeEstoque(fichas);
                        repositorio.FichasDeEstoque.SalvaFichas(fichas);
                        repositorio.SubmitChanges();

                        // On the outgoing path the cards are unlocked as soon as their changes are
                        // submitted, before the events are saved. The finally block calls unlock
                        // again for the same keys.
                        lockControl.DesbloqueiaFichas(chaves);

                        // Events are saved in the transaction but published only after the commit,
                        // further below.
                        if (eventos.Any())
                        {
                            repositorio.Eventos.SalvaEventos(eventos);
                            repositorio.SubmitChanges();
                        }
                    }
                    else
                    {
                        var movimentos = nota.GeraEntradasEmEstoque();
                        repositorio.MovimentosDeEstoque.SalvaMovimentos(movimentos);
                        repositorio.SubmitChanges();

                        var contabilizacao = nota.ContabilizaEntradasEmEstoque();
                        repositorio.LancamentosContabeis.Salva(contabilizacao);
                        repositorio.SubmitChanges();
                    }
                }

                // Items that name a source field (lavoura de origem) are booked as a direct
                // shipment when the operation nature is accountable. An outgoing note books the
                // shipment entry, and any other note books its reversal. These are the "Embarque
                // Direto NF Saída" entries removed at the start of the next save.
                if (nota.NaturezaDeOperacao.IsContabilizavel && nota.ItensComIndicacaoDeLavouraDeOrigem.Any())
                {
                    if (nota.IsSaida)
                    {
                        var lancamento = nota.ContabilizaEmbarqueDireto();
                        repositorio.LancamentosContabeis.Salva(lancamento);
                        repositorio.SubmitChanges();
                    }
                    else
                    {
                        var lancamento = nota.ContabilizaDevolucaoDeEmbarqueDireto();
                        repositorio.LancamentosContabeis.Salva(lancamento);
                        repositorio.SubmitChanges();
                    }
                }

                // A sale is booked only when the nature is accountable, the note is not a return,
                // and either the note is itself an invoice or the consolidated-invoicing parameter
                // equals 1. For example, with the parameter at 0 and IsNotaFiscalFatura false, no
                // sale entry is made.
                if (nota.IsSaida)
                {
                    var isModoFaturamentoConsolidado = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("MODO_CONTABILIZACAO_VENDAS_COM_FATURAMENTO_CONSOLIDADO") == 1;
                    if (nota.NaturezaDeOperacao.IsContabilizavel && (nota.IsNotaFiscalFatura || isModoFaturamentoConsolidado) && !nota.IsDevolucao)
                    {
                        var lancamento = nota.ContabilizaVenda();
                        repositorio.LancamentosContabeis.Salva(lancamento);
                        repositorio.SubmitChanges();
                    }
                    else if (nota.IsDevolucao && !nota.IsDevolucaoDeAtivoImobilizado && (nota.NaturezaDeOperacao.IsContabilizavel || nota.ItensComIndicacaoDeLocalDeArmazenagem.Any()))
                    {
                        var lancamento = nota.ContabilizaDevolucaoDeCompra();
                        repositorio.LancamentosContabeis.Salva(lancamento);
                        repositorio.SubmitChanges();
                    }
                }
                else if (nota.IsEntrada && nota.NaturezaDeOperacao.IsContabilizavel)
                {
                    var lancamento = nota.ContabilizaEntradas();
                    repositorio.LancamentosContabeis.Salva(lancamento);
                    repositorio.SubmitChanges();
                }

                #region Baixa de previsões após a geração da nota

                // Only installments that point to a receivable forecast and also say how to settle
                // it are processed. A null Duplicatas list gives an empty set, and the whole
                // settlement block is skipped.
                var duplicatasDto = dto.Duplicatas == null ? new List<NotaFiscalDeSaidaDTO.DuplicataDTO>() : (from d in dto.Duplicatas where d.IdPrevisao.HasValue && d.FormaDeBaixaDaPrevisao != null select d).ToList();
                // The forecast ids are made distinct for the query, but the loop below still
                // visits every installment, including several that point to the same forecast.
                var idsPrevisoes = (from d in duplicatasDto select d.IdPrevisao.Value).Distinct().ToList();
                var idsPrevisoesAExcluir = new List<int>();
                if (idsPrevisoes.Any())
                {
                    // All forecasts are loaded in one query and keyed by Id. After the loop, the
                    // dictionary holds only the forecasts that must still be saved.
                    var previsoes = repositorio.ContasAReceber.Lista(idsPrevisoes).ToDictionary(p => p.Id);
                    foreach (var duplicata in duplicatasDto)
                    {
                        // A forecast id that the query did not return fails the save. So does an
                        // id already removed from the dictionary by an earlier installment that
                        // deleted it. For example, two installments on forecast 42 with "Excluir"
                        // fail on the second one.
                        if (!previsoes.ContainsKey(duplicata.IdPrevisao.Value))
                            throw new Exception(string.Format("Previsão {0} não encontrada!", duplicata.IdPrevisao.Value));

                        var previsao = previsoes[duplicata.IdPrevisao.Value];
                        // A forecast already converted into a title (Tipo "Titulo") cannot be
                        // settled from a note, and the save is refused.
                        if (previsao.Tipo == "Titulo")
                            throw new Exception(string.Format("A previsão {0} não poderá ser baixada por já foi convertida em título!", duplicata.IdPrevisao.Value));

                        // "Excluir" deletes the forecast outright. "Atualizar o valor" subtracts
                        // the installment value and deletes the forecast once nothing is left. For
                        // example, a principal of 1000 minus 400 leaves 600 to save, and a second
                        // installment of 600 brings it to 0, so it is deleted. Any other setting
                        // leaves the forecast unchanged, but it is still saved.
                        if (duplicata.FormaDeBaixaDaPrevisao == "Excluir")
                        {
                            idsPrevisoesAExcluir.Add(previsao.Id);
                            previsoes.Remove(duplicata.IdPrevisao.Value);
                        }
                        else if (duplicata.FormaDeBaixaDaPrevisao == "Atualizar o valor")
                        {
                            previsao.ValorPrincipal -= duplicata.Valor;

                            if (previsao.ValorPrincipal <= 0)
                            {
                                idsPrevisoesAExcluir.Add(previsao.Id);
                                previsoes.Remove(duplicata.IdPrevisao.Value);
                            }
                        }
                    }

                    // Distinct collapses ids that were queued twice. The deletions and the
                    // remaining updates are submitted together.
                    if (idsPrevisoesAExcluir.Any())
                        repositorio.ContasAReceber.Exclui(idsPrevisoesAExcluir.Distinct());

                    if (previsoes.Values.Any())
                        repositorio.ContasAReceber.Salva(previsoes.Values);

                    repositorio.SubmitChanges();
                }

                #endregion

                // The audit operation is chosen from the incoming Id, before dto.Id is overwritten
                // with the saved note's Id further below.
                var tipoDeOperacao = dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";
                new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", tipoDeOperacao, nota.Id);

                // The commit comes before the events are published, so events are never published
                // for a save that rolled back.
                WorkingUnit.CommitTransaction();

                // Events are published against the database name of the current connection.
                if (eventos != null && eventos.Any())
                    EventosService.IncluiEventos(WorkingUnit.GetDb().Connection.Database, eventos);

                // The Id and TimeStamp are copied back so the client continues from the version
                // just saved.
                dto.Id = nota.Id;
                dto.TimeStamp = nota.TimeStamp;

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(dto) };
            }
            catch (Exception e)
            {
                // The rollback discards every stage submitted so far, including the deleted
                // entries and movements of the previous save.
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                // The cards are released whatever happened (the entry branch and a failure kept them).
                if (chaves != null)
                    lockControl.DesbloqueiaFichas(chaves);
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Marks several outgoing notes so they are left out of invoicing. The body is a JSON list
        /// of note ids, and duplicates are removed. The restriction flag is true only when the
        /// receivable-installment approval parameter is on and the user's profile has no permission
        /// entry 1195. The repository receives that flag together with the ids.
        /// </summary>
        public ApiResponseDTO AlteraNotasFiscaisDeSaidaParaNaoIncluirFatura(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var usuario = SessionController.GetSession(sessionId).Usuario;
                var idsDasNotas = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd()).Distinct().ToList();
                var naoPermitirAoVendedors = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("APROVACAO_DUPLICATAS_A_RECEBER") &&
                    repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(usuario.IdPerfil, 1195) == null;
                repositorio.NotasFiscaisDeSaida.AlteraParaNaoIncluirFatura(idsDasNotas, naoPermitirAoVendedors);
                repositorio.SubmitChanges();
                // A single audit record covers all the ids, with a fixed description.
                new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", "ALTERAÇÃO", idsDasNotas, "Alterou para não incluir fatura");

                WorkingUnit.CommitTransaction();
                // Success returns the JSON literal true as Dados.
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(true) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Files a request to approve a sale to a defaulting customer. A pending request for the
        /// same origin document blocks a new one. Nothing else is changed; the approval is created
        /// by AprovacaoBuilder on behalf of the current user.
        /// </summary>
        public ApiResponseDTO SalvaSolicitacaoDeVendaAInadimplente(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var usuario = SessionController.GetSession(sessionId).Usuario;
                var dto = JsonConvert.DeserializeObject<VendaAInadimplenteDTO>(new StreamReader(inputStream).ReadToEnd());

                if (repositorio.Aprovacoes.ListaAprovacoesPendentes(OperacaoAAprovarVO.VendaAInadimplente.Codigo, dto.IdOrigem).Any())
                    throw new Exception("Há outra solicitação pendente para o mesmo documento!");

                var aprovacao = new AprovacaoBuilder().GeraSolicitacaoDeVendaAInadimplente(usuario.Id, dto);
                repositorio.Aprovacoes.IncluiAprovacao(aprovacao);
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Stamps the note's departure date with the server's local current time. The body holds
        /// only the note id.
        /// </summary>
        public ApiResponseDTO AtualizaDataDeSaidaDeNotaFiscal(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var idNota = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());

                var nota = repositorio.NotasFiscaisDeSaida.Consulta(idNota);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                nota.DataDeSaida = DateTime.Now;
                repositorio.NotasFiscaisDeSaida.Salva(nota);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", "ALTERAÇÃO", nota.Id, "Alterou data e hora de saída");

                WorkingUnit.CommitTransaction();
                // The saved local time is returned after ToUtc, so the client receives the
                // converted value rather than the stored one.
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(nota.DataDeSaida.ToUtc()) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds the item report of outgoing notes between two dates. Each date is parsed with
        /// ToDateTime, and .Value throws when parsing gives no value, which comes back as the error
        /// message.
        /// </summary>
        public ApiResponseDTO RelatorioDeItens(string sessionId, string dataInicial, string dataFinal)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var dto = new RelatorioDeItensDeNotasFiscaisDeSaidaReader().GeraRelatorio(dataInicial.ToDateTime().Value, dataFinal.ToDateTime().Value);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(dto), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one outgoing note as read by NotaFiscalDeSaidaReader. A text id that cannot be
        /// converted fails inside the try.
        /// </summary>
        public ApiResponseDTO ConsultaNotaFiscalDeSaida(string sessionId, string idNota)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var reader = new NotaFiscalDeSaidaReader();
                var dto = reader.Consulta(idNota.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(dto), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }


        #region NFe

        /// <summary>
        /// Records a cancellation already obtained elsewhere. The client's EventoDTO is handed to
        /// the note as it is, with no call to Sefaz, and the result is saved and audited.
        /// </summary>
        public ApiResponseDTO RegistraCancelamentoDeNFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var dto = JsonConvert.DeserializeObject<EventoDTO>(new StreamReader(inputStream).ReadToEnd());

                var nota = repositorio.NotasFiscaisDeSaida.Consulta(dto.IdNota);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                nota.RegistraCancelamentoDeNFe(dto);

                repositorio.NotasFiscaisDeSaida.Salva(nota);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", "ALTERAÇÃO", dto.IdNota, "Registrou cancelamento de NFe");

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds the NF-e XML for a note without signing, transmitting or saving it; no
        /// transaction is opened. The accountant's document is added when
        /// consultaCnpjCpfDoContabilista requires one, so that check can fail here as well.
        /// </summary>
        public ApiResponseDTO GeraXmlDeNFeDeSaidaEnvio(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var idNota = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());

                var nota = repositorio.NotasFiscaisDeSaida.Consulta(idNota);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                var nfeService = new NFeService(repositorio);
                nfeService.InicializaComponente(nota.Empresa, nota.InscricaoEstadual);
                nfeService.CarregaNota(nota, consultaCnpjCpfDoContabilista(repositorio, nota));
                var xml = nfeService.GeraXml();

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(xml), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// This is the client-signed path. The body is an envelope holding the note id and the
        /// signed XML. A missing envelope or a blank XML returns an error before any unit of work
        /// starts, so transmiteNFe never runs.
        /// </summary>
        public ApiResponseDTO TransmiteNFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            var dto = JsonConvert.DeserializeObject<EnvelopeArquivoXmlDTO>(new StreamReader(inputStream).ReadToEnd());
            if (string.IsNullOrWhiteSpace(dto?.ArquivoXml))
                return new ApiResponseDTO { IsSucesso = false, Mensagem = "Arquivo XML assinado não informado!" };

            return transmiteNFe(sessionId, dto.Id, dto.ArquivoXml);
        }

        /// <summary>
        /// Reports whether the company holds a current certificate in the vault. It returns only
        /// the boolean and does not open the certificate.
        /// </summary>
        public ApiResponseDTO IsAssinaturaDeNFeNoServidor(string sessionId, string idEmpresa)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var certificados = criaServicoDeCertificados(sessionId);
                var assinaNoServidor = certificados.PossuiCertificadoVigente(idEmpresa.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(assinaNoServidor), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// This is the server-signed path. It passes null as the XML, and transmiteNFe then signs
        /// with the emitter's certificate from the vault.
        /// </summary>
        public ApiResponseDTO AssinaETransmiteNFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            var idNota = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
            return transmiteNFe(sessionId, idNota, null);
        }

        /// <summary>
        /// Cancels an authorized NF-e at Sefaz and records the cancellation when Sefaz accepts it.
        /// A note that belongs to an invoice cannot be cancelled. The protocol sent with the
        /// request comes from the note's event with status 100, which is the authorization this
        /// method looks for.
        /// </summary>
        public ApiResponseDTO AssinaETransmiteCancelamentoDeNFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var solicitacao = extraiSolicitacaoDeEvento(inputStream);
                var nota = consultaNotaParaEvento(repositorio, solicitacao.IdNota);
                if (nota.IdsFaturas.Any())
                    throw new Exception("Operação não permitida para nota fiscal constante em fatura!");

                var eventoAutorizacao = nota.Eventos.FirstOrDefault(e => e.CodigoSituacao == "100");
                if (eventoAutorizacao == null)
                    throw new Exception("Autorização de uso da nota fiscal não encontrada!");

                var nfeService = new NFeService(repositorio);
                nfeService.InicializaComponente(nota.Empresa, nota.InscricaoEstadual);

                var descricaoDoEvento = string.Format("Cancelamento da NF-e série {0} número {1} (nota {2}).", nota.SerieNotaFiscal, nota.NumeroNotaFiscal, nota.Id);
                // The certificate helper commits the open transaction and starts a new one before
                // the request is sent. From there on, the rollbacks below only undo work done
                // after that point.
                var retorno = executaComCertificadoDoEmitente(sessionId, nfeService, nota, descricaoDoEvento,
                    () => nfeService.CancelaNFe(nota.ChaveDeAcesso, eventoAutorizacao.NumeroProtocolo, solicitacao.Texto));

                // A batch status other than 128 means the request as a whole was refused. It is
                // returned as a successful API call whose nested Sefaz result has IsSucesso false.
                if (retorno.cStat != "128")
                    return geraRetornoSefaz(false, retorno.cStat, retorno.xMotivo);

                // A batch without any event result is an error, because the event status needed
                // below would be missing.
                if (retorno.retEvento == null || !retorno.retEvento.Any())
                    throw new Exception("Nenhum retorno do evento!");

                var infEvento = retorno.retEvento[0].infEvento;
                // Event status "135", or "155" (accepted after the deadline), is recorded as a
                // cancellation. Any other status is returned to the client as a refusal.
                if (infEvento.cStat != "135" && infEvento.cStat != "155")
                    return geraRetornoSefaz(false, infEvento.cStat, infEvento.xMotivo);

                // At this point Sefaz has already accepted the cancellation. A failure to record
                // it locally is rethrown with the Sefaz status in the message, so the user learns
                // the note is cancelled at Sefaz but not in the system.
                try
                {
                    // The local event stores Sefaz's event status and the server's local time,
                    // under the name "Cancelamento".
                    var eventoDeCancelamento = new EventoDTO
                    {
                        CodigoSituacao = infEvento.cStat,
                        DataEHora = DateTime.Now,
                        IdNota = nota.Id,
                        NomeEvento = "Cancelamento"
                    };
                    nota.RegistraCancelamentoDeNFe(eventoDeCancelamento);

                    repositorio.NotasFiscaisDeSaida.Salva(nota);
                    repositorio.SubmitChanges();

                    new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", "ALTERAÇÃO", nota.Id, "Registrou cancelamento de NFe");

                    WorkingUnit.CommitTransaction();
                }
                catch (Exception e)
                {
                    WorkingUnit.RollbackTransaction();
                    throw new Exception("O cancelamento foi homologado pela Sefaz (" + infEvento.cStat + " - " + infEvento.xMotivo + "), mas não foi registrado no sistema: " + e.Message);
                }

                // Success also goes through geraRetornoSefaz, carrying the event status and
                // reason, either accepted or accepted late.
                return geraRetornoSefaz(true, infEvento.cStat, infEvento.xMotivo);
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Sends a correction letter for an authorized note. The sequence number is one more than
        /// the count of the note's events whose name contains "Carta de correção", so two earlier
        /// letters give 3. The event recorded below has a name that contains that text, so each
        /// recorded letter raises the next number.
        /// </summary>
        public ApiResponseDTO AssinaETransmiteCartaDeCorrecaoDeNFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var solicitacao = extraiSolicitacaoDeEvento(inputStream);
                var nota = consultaNotaParaEvento(repositorio, solicitacao.IdNota);

                var sequencia = nota.Eventos.Where(e => e.NomeEvento != null && e.NomeEvento.Contains("Carta de correção")).Count() + 1;
                var nfeService = new NFeService(repositorio);
                nfeService.InicializaComponente(nota.Empresa, nota.InscricaoEstadual);

                // The description passed to the certificate vault names the letter number, series,
                // note number and internal id of this access.
                var descricaoDoEvento = string.Format("Carta de correção nº {0} da NF-e série {1} número {2} (nota {3}).",
                    sequencia, nota.SerieNotaFiscal, nota.NumeroNotaFiscal, nota.Id);
                var retorno = executaComCertificadoDoEmitente(sessionId, nfeService, nota, descricaoDoEvento,
                    () => nfeService.EnviaCartaDeCorrecao(nota.ChaveDeAcesso, solicitacao.Texto, sequencia));
                // Unlike cancellation, the send returns a single status. Anything other than 135
                // is returned as a rejection, with "Carta rejeitada. Motivo:" placed before
                // Sefaz's reason.
                if (retorno.CodigoSituacao != "135")
                    return geraRetornoSefaz(false, retorno.CodigoSituacao, "Carta rejeitada. Motivo: " + retorno.Motivo);

                string arquivoXml;
                try
                {
                    // The registered letter XML is fetched by access key after Sefaz accepted it.
                    // If the fetch or the local save fails, the message includes the protocol so
                    // the accepted letter can be traced.
                    arquivoXml = nfeService.ConsultaXmlDeCartaDeCorrecao(nota.ChaveDeAcesso);

                    var eventoDAO = new EventoDTO
                    {
                        ArquivoXml = arquivoXml,
                        CodigoSituacao = retorno.CodigoSituacao,
                        DataEHora = DateTime.Now,
                        IdNota = nota.Id,
                        NomeEvento = "Carta de correção registrada e vinculada à NF-e",
                        NumeroProtocolo = retorno.NumeroProtocolo
                    };
                    // The event keeps the fetched XML, which GeraCartaDeCorrecaoEmPdf later
                    // renders when the letter is reprinted.
                    nota.RegistraCartaDeCorrecaoDeNFe(eventoDAO);

                    repositorio.NotasFiscaisDeSaida.Salva(nota);
                    repositorio.SubmitChanges();

                    new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", "ALTERAÇÃO", nota.Id, "Emitiu carta de correção");

                    WorkingUnit.CommitTransaction();
                }
                catch (Exception e)
                {
                    WorkingUnit.RollbackTransaction();
                    throw new Exception("A carta de correção foi homologada pela Sefaz (protocolo " + retorno.NumeroProtocolo + "), mas não foi registrada no sistema: " + e.Message);
                }

                byte[] arquivoPdf = null;
                try
                {
                    arquivoPdf = nfeService.GeraCartaDeCorrecaoEmPdf(arquivoXml);
                }
                catch (Exception e)
                {
                    //Falha na geração do pdf não deve impedir o retorno da carta. O usuário poderá gerar o pdf depois.
                    LoggerWriter.Write(string.Format("[NFE] Falha ao gerar o pdf da carta de correção da nota {0}: {1}", nota.Id, e.Message));
                }

                // The response carries the access key and the XML, plus the PDF when its
                // generation worked. Otherwise ArquivoPdf stays null and the call still succeeds.
                var retornoSefaz = new RetornoSefazDTO
                {
                    IsSucesso = true,
                    CStat = retorno.CodigoSituacao,
                    XMotivo = retorno.Motivo,
                    ChaveDeAcesso = nota.ChaveDeAcesso,
                    ArquivoXml = arquivoXml,
                    ArquivoPdf = arquivoPdf
                };

                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(retornoSefaz), IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The outer IsSucesso is always true here, because the Sefaz exchange itself completed.
        /// Whether Sefaz accepted the request is carried in the nested RetornoSefazDTO.IsSucesso,
        /// so clients have to read both flags.
        /// </summary>
        private static ApiResponseDTO geraRetornoSefaz(bool isSucesso, string codigoSituacao, string motivo)
        {
            var retornoSefaz = new RetornoSefazDTO
            {
                IsSucesso = isSucesso,
                CStat = codigoSituacao,
                XMotivo = motivo
            };
            return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(retornoSefaz), IsSucesso = true };
        }

        /// <summary>
        /// Shared by both transmission paths. It checks the note can be sent, transmits it (signed
        /// by the client or on the server) and records the result. Authorization stores the
        /// returned XML and protocol, while any other protocol status is stored as a rejection.
        /// Both outcomes are committed; only a refused batch is rolled back.
        /// </summary>
        private ApiResponseDTO transmiteNFe(string sessionId, int idNota, string arquivoXmlAssinadoPeloCliente)
        {
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var retornoSefaz = new RetornoSefazDTO();

                var nota = repositorio.NotasFiscaisDeSaida.Consulta(idNota);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                // A note already sent, authorized or cancelled cannot be transmitted again. A null
                // SituacaoNFe, or any other value such as a previous rejection, passes.
                if (nota.SituacaoNFe == "Enviada")
                    throw new Exception("Nota já transmitida!");

                if (new List<string>() { "Autorizada", "Cancelada" }.Contains(nota.SituacaoNFe))
                    throw new Exception("Operação não permitida para nota " + nota.SituacaoNFe.ToLower() + "!");

                // Notes emitted more than 7 days before today are refused. A difference of 8 days
                // fails, while exactly 7 passes.
                if (MyDate.DiferencaEmDias(nota.DataDeEmissao.Date, DateTime.Today) > 7)
                    throw new Exception("Operação não permitida para notas com data de emissão anterior a 7 dias!");

                // When the IBS/CBS parameter is on, every item must carry its IbsCbs data, and a
                // single missing item blocks transmission.
                if (repositorio.ParametrosDeSistema.ValorDeParametroAsBool("IBS_CBS_HABILITADO_NFE") &&
                        nota.Itens.Any(i => i.IbsCbs == null)
                    )
                    throw new Exception("IBS/CBS não informado!");

                // The id is checked before the loaded registration, so a note with no registration
                // gets a different message from one whose registration cannot be found.
                if (nota.IdInscricaoEstadual == null)
                    throw new Exception("Inscrição estadual do emitente não informada!");

                if (nota.InscricaoEstadual == null)
                    throw new Exception("Inscrição estadual do emitente não encontrada!");

                // The registration must have NF-e emission enabled, and the company's tax regime
                // must be defined.
                if (!nota.InscricaoEstadual.IsEmissaoDeNFeHabilitada)
                    throw new Exception("Inscrição estadual não habilitada para emissão de NFe!");

                if (nota.Empresa.CodigoRegimeTributario == RegimeTributarioVO.NaoDefinido.Codigo)
                    throw new Exception("Regime tributário do emitente não definido!");

                // The recipient's address must carry a number and a district before the XML is
                // built.
                if (string.IsNullOrEmpty(nota.Cliente.Numero))
                    throw new Exception("Endereço do cliente não contém o número!");

                if (string.IsNullOrEmpty(nota.Cliente.Bairro))
                    throw new Exception("Bairro do destinatário não informado!");

                // The component is set up with the emitter company and registration before either
                // transmission path runs.
                var nfeService = new NFeService(repositorio);
                nfeService.InicializaComponente(nota.Empresa, nota.InscricaoEstadual);

                Infra.NFe.Types.RetEnviNFe.TRetEnviNFe retorno;
                if (arquivoXmlAssinadoPeloCliente != null)
                    retorno = nfeService.TransmiteNFe(arquivoXmlAssinadoPeloCliente); //O arquivo foi assinado no cliente.
                else
                    retorno = assinaETransmiteComCertificadoDoEmitente(sessionId, repositorio, nfeService, nota); //Arquivo será assinado no servidor com certificado do emitente.

                // A batch status other than 104 rolls back and returns Sefaz's reason inside a
                // successful API call. The note itself is not changed.
                if (retorno.cStat != "104")
                {
                    retornoSefaz.IsSucesso = false;
                    retornoSefaz.CStat = retorno.cStat;
                    retornoSefaz.XMotivo = retorno.xMotivo;
                    WorkingUnit.RollbackTransaction();
                    return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(retornoSefaz), IsSucesso = true };
                }

                // The batch item is read as the note's protocol. A protocol status of 100 is
                // recorded as authorization, and any other status is recorded as a rejection.
                var lote = retorno.Item as Infra.NFe.Types.RetEnviNFe.TProtNFe;
                if (lote.infProt.cStat == "100")
                {
                    // The authorized XML is queried by access key and stored with the
                    // authorization event together with the protocol number. The same XML is also
                    // returned to the client.
                    var xml = nfeService.ConsultaXml(lote.infProt.chNFe);
                    var dtoEvento = new EventoDTO { ArquivoXml = xml, ChaveDeAcesso = lote.infProt.chNFe, CodigoSituacao = lote.infProt.cStat, DataEHora = DateTime.Now, IdNota = nota.Id, NomeEvento = lote.infProt.xMotivo, NumeroProtocolo = lote.infProt.nProt };
                    nota.RegistraAutorizacaoDeUsoDeNFe(dtoEvento);

                    repositorio.NotasFiscaisDeSaida.Salva(nota);
                    repositorio.SubmitChanges();

                    new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", "ALTERAÇÃO", nota.Id, "Registrou autorização de uso de NFe");

                    retornoSefaz.IsSucesso = true;
                    retornoSefaz.CStat = lote.infProt.cStat;
                    retornoSefaz.XMotivo = lote.infProt.xMotivo;
                    retornoSefaz.ChaveDeAcesso = lote.infProt.chNFe;
                    retornoSefaz.ArquivoXml = xml;
                }
                else
                {
                    // A rejection event keeps the status, reason and protocol, but no XML.
                    var dtoEvento = new EventoDTO { CodigoSituacao = lote.infProt.cStat, DataEHora = DateTime.Now, IdNota = nota.Id, NomeEvento = lote.infProt.xMotivo, NumeroProtocolo = lote.infProt.nProt };
                    nota.RegistraRejeicaoDeNFe(dtoEvento);

                    repositorio.NotasFiscaisDeSaida.Salva(nota);
                    repositorio.SubmitChanges();

                    new TransacaoRealizadaService().Salva(sessionId, "NOTAS FISCAIS DE SAÍDA", "ALTERAÇÃO", nota.Id, "Registrou rejeição de NFe");

                    retornoSefaz.IsSucesso = false;
                    retornoSefaz.CStat = lote.infProt.cStat;
                    retornoSefaz.XMotivo = lote.infProt.xMotivo;
                }

                // Rejections are committed as well, so the note keeps a record of the failed
                // attempt.
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(retornoSefaz), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #region Auxiliares Certificados Digitais

        /// <summary>
        /// Renders a preview DANFE from XML generated on the spot from the current note data. The
        /// XML is not signed, stored or sent, and no accountant is passed, so it works for notes
        /// never transmitted.
        /// </summary>
        public ApiResponseDTO GeraDanfePreview(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var idNota = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());

                var nota = repositorio.NotasFiscaisDeSaida.Consulta(idNota);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                var nfeService = new NFeService(repositorio);
                nfeService.InicializaComponente(nota.Empresa, nota.InscricaoEstadual);
                nfeService.CarregaNota(nota, null);
                var xmlNotaFiscal = nfeService.GeraXml();

                var dadosDoDanfe = nfeService.GeraDanfePreview(xmlNotaFiscal, nota.Empresa.Logotipo);

                // The PDF bytes travel in DadosAsByteArray instead of the JSON Dados field.
                return new ApiResponseDTO { DadosAsByteArray = dadosDoDanfe, IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Renders the official DANFE, only for notes Sefaz authorized or that were cancelled
        /// later. It uses the XML stored for the note, not newly generated XML. A note never
        /// transmitted and a rejected note receive different messages.
        /// </summary>
        public ApiResponseDTO GeraDanfe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var idNota = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());

                var nota = repositorio.NotasFiscaisDeSaida.Consulta(idNota);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                if (nota.SituacaoNFe == null)
                    throw new Exception("Operação não permitida para nota não transmitida!");

                if (!(new List<string>() { "Autorizada", "Cancelada" }.Contains(nota.SituacaoNFe)))
                    throw new Exception("Operação não permitida para esta nota!");

                var xmlNotaFiscal = new NotaFiscalDeSaidaReader().ConsultaArquivoXml(nota.Id);
                if (xmlNotaFiscal == null)
                    throw new Exception("Arquivo xml da nota fiscal não encontrado!");

                var nfeService = new NFeService(repositorio);
                nfeService.InicializaComponente(nota.Empresa, nota.InscricaoEstadual);
                // CarregaNota runs on the component before rendering, even though the stored XML
                // is what gets printed.
                nfeService.CarregaNota(nota, null);
                var dadosDoDanfe = nfeService.GeraDanfe(xmlNotaFiscal, nota.Empresa.Logotipo);

                return new ApiResponseDTO { DadosAsByteArray = dadosDoDanfe, IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Reprints a correction letter. The body is an EventoDTO naming the note and the event,
        /// and the PDF is rendered from the XML stored on that event.
        /// </summary>
        public ApiResponseDTO GeraCartaDeCorrecaoEmPdf(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var xmlJson = new StreamReader(inputStream).ReadToEnd();

                var eventoDTO = JsonConvert.DeserializeObject<EventoDTO>(xmlJson);
                if (eventoDTO == null)
                    throw new Exception("Evento não informado!");

                var nota = repositorio.NotasFiscaisDeSaida.Consulta(eventoDTO.IdNota);
                if (nota == null)
                    throw new Exception("Nota fiscal não encontrada!");
                nota.Repositorio = repositorio;

                if (nota.InscricaoEstadual == null)
                    throw new Exception("Inscrição estadual do emitente não encontrada!");

                // The event is searched only among the given note's events, so an event id that
                // belongs to another note is reported as not found.
                var evento = nota.Eventos.FirstOrDefault(e => e.Id == eventoDTO.Id);
                if (evento == null)
                    throw new Exception("Evento não encontrado!");

                // Events recorded without XML, such as rejections, cannot be printed.
                if (string.IsNullOrWhiteSpace(evento.ArquivoXml))
                    throw new Exception("Não há um arquivo xml disponível para este evento!");

                var nfeService = new NFeService(repositorio);
                nfeService.InicializaComponente(nota.Empresa, nota.InscricaoEstadual);

                var pdf = nfeService.GeraCartaDeCorrecaoEmPdf(evento.ArquivoXml);
                return new ApiResponseDTO { DadosAsByteArray = pdf, IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The accountant's document is resolved before the certificate is opened, so a missing
        /// accountant fails without accessing the vault. Inside the certificate scope, the note is
        /// loaded into the component, and its XML is generated, signed with the emitter's
        /// certificate and transmitted.
        /// </summary>
        private Infra.NFe.Types.RetEnviNFe.TRetEnviNFe assinaETransmiteComCertificadoDoEmitente(string sessionId, Repositorio repositorio, NFeService nfeService, NotaFiscalDeSaidaBO nota)
        {
            var cnpjCpfDoContabilista = consultaCnpjCpfDoContabilista(repositorio, nota);
            var descricaoDoEvento = string.Format("Assinatura e transmissão da NF-e série {0} número {1} (nota {2}).", nota.SerieNotaFiscal, nota.NumeroNotaFiscal, nota.Id);
            return executaComCertificadoDoEmitente(sessionId, nfeService, nota, descricaoDoEvento, () =>
            {
                nfeService.CarregaNota(nota, cnpjCpfDoContabilista);
                var xmlAssinado = nfeService.AssinaNFe(nfeService.GeraXml());
                return nfeService.TransmiteNFe(xmlAssinado);
            });
        }

        /// <summary>
        /// Runs a Sefaz operation with the emitter's certificate. It takes the company's PFX from
        /// the vault, writes it to a temporary file for the component and runs the operation. It
        /// then cleans up in order: the temporary file, the certificate imported into the Windows
        /// store, and finally the opened PFX. The operation's result or exception passes through
        /// unchanged.
        /// </summary>
        private T executaComCertificadoDoEmitente<T>(string sessionId, NFeService nfeService, NotaFiscalDeSaidaBO nota,
            string finalidade, Func<T> operacao)
        {
            Infra.Security.CofreDeCertificados.PfxAberto pfxAberto = null;
            try
            {
                try
                {
                    // The purpose text, such as the cancellation or transmission description, is
                    // given to the vault together with the company id.
                    pfxAberto = criaServicoDeCertificados(sessionId).RecuperaPfxParaUso(nota.IdEmpresa, finalidade);
                }
                finally
                {
                    confirmaRegistrosPendentes(); //registrado no log de operações o acesso ao cofre. Confirma para que a transação atual não seja desfeita em caso de exceção.
                }

                //O spdNFeX guarda no repositório do Windows o PFX importado do cofre, e só remove quando o objeto é liberado.
                //Como o NFeService mantém a instância viva, o Dispose não ocorre e o certificado ficaria no repositório
                //até o fim do ciclo de vida do componente. A limpeza imediata após a operação evita isso.
                var limpeza = new Infra.Security.LimpezaDeCertificadoImportado(pfxAberto.Thumbprint, TimeSpan.FromMinutes(2));
                try
                {
                    // The using block disposes the temporary copy as soon as the operation returns
                    // or throws, before the store cleanup in the finally runs.
                    using (var pfxTemporario = new Infra.Security.PfxTemporario(pfxAberto.Pfx))
                    {
                        // The component receives the file path and the password of the opened PFX
                        // before the operation runs.
                        nfeService.UsaCertificadoDoEmitente(pfxTemporario.Caminho, pfxAberto.Senha);
                        return operacao();
                    }
                }
                finally
                {
                    // Failures collected by the cleanup are only logged, with the thumbprint and
                    // note id, so they do not replace the operation's own result.
                    limpeza.Dispose();
                    foreach (var falha in limpeza.Falhas)
                        LoggerWriter.Write(string.Format("[CERTIFICADO] Falha ao remover do repositório do Windows o certificado {0} importado pelo spdNFeX (nota {1}): {2}",
                            pfxAberto.Thumbprint, nota.Id, falha));
                }
            }
            finally
            {
                // The null check covers a vault retrieval that threw before pfxAberto was
                // assigned.
                pfxAberto?.Dispose();
            }
        }

        /// <summary>
        /// Performs the checks shared by the event operations. The note must exist, have been sent,
        /// be authorized, and have an access key and a registration. The order matters for the
        /// messages: a null SituacaoNFe is caught before ToLower is called on it.
        /// </summary>
        private static NotaFiscalDeSaidaBO consultaNotaParaEvento(Repositorio repositorio, int idNota)
        {
            var nota = repositorio.NotasFiscaisDeSaida.Consulta(idNota);
            if (nota == null)
                throw new Exception("Nota fiscal não encontrada!");
            nota.Repositorio = repositorio;

            if (nota.SituacaoNFe == null)
                throw new Exception("Nota não transmitida à Sefaz!");

            if (nota.SituacaoNFe != "Autorizada")
                throw new Exception("Operação não permitida para nota " + nota.SituacaoNFe.ToLower() + "!");

            if (string.IsNullOrWhiteSpace(nota.ChaveDeAcesso))
                throw new Exception("Chave de acesso da nota fiscal não encontrada!");

            if (nota.InscricaoEstadual == null)
                throw new Exception("Inscrição estadual do emitente não encontrada!");

            return nota;
        }

        /// <summary>
        /// Reads the event request from the body and cleans its text for a single-line Sefaz field.
        /// </summary>
        private static SolicitacaoDeEventoDeNFeDTO extraiSolicitacaoDeEvento(Stream inputStream)
        {
            var dto = JsonConvert.DeserializeObject<SolicitacaoDeEventoDeNFeDTO>(new StreamReader(inputStream).ReadToEnd());
            if (dto == null)
                throw new Exception("Solicitação não informada!");

            // Line breaks become spaces and the ends are trimmed, so a text made only of
            // whitespace is rejected. For example, "\r\n" becomes two spaces, then "", and fails
            // the check below.
            dto.Texto = dto.Texto?.Replace("\n", " ").Replace("\r", " ").Trim();
            if (string.IsNullOrEmpty(dto.Texto))
                throw new Exception("Texto do evento não informado!");

            return dto;
        }

        /// <summary>
        /// Commits the current transaction and opens a new read-uncommitted one on the same
        /// connection. The later commit or rollback applies to that new transaction. Everything
        /// done before this call stays committed even if the request later fails.
        /// </summary>
        private static void confirmaRegistrosPendentes()
        {
            var dataContext = WorkingUnit.GetDb();
            dataContext.Transaction.Commit();
            dataContext.Transaction = dataContext.Connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Returns the accountant's CNPJ, otherwise the CPF, otherwise null. The lookup runs when
        /// AUTORIZAR_CONTABILISTA_NFE is on or the registration is in the state BA, but only BA
        /// requires an accountant to exist. With the parameter off and another state, the result is
        /// null without any query. With the parameter on and no accountants, the result is null.
        /// </summary>
        private static string consultaCnpjCpfDoContabilista(Repositorio repositorio, NotaFiscalDeSaidaBO nota)
        {
            bool informarContabilista = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("AUTORIZAR_CONTABILISTA_NFE");
            bool isUFQueExigeContabilistaConfigurado = nota.InscricaoEstadual.Endereco.Municipio.Estado.Sigla == "BA";
            if (!informarContabilista && !isUFQueExigeContabilistaConfigurado)
                return null;

            var contabilistas = repositorio.Contabilistas.ListaContabilistas();
            if (!contabilistas.Any() && isUFQueExigeContabilistaConfigurado)
                throw new Exception("Contabilista responsável não cadastado!");

            // Only the first listed accountant is used. A blank CNPJ falls back to the CPF, which
            // may itself be null.
            ContabilistaBO contabilista = contabilistas.FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(contabilista?.Cnpj))
                return contabilista.Cnpj;
            else
                return contabilista?.Cpf;
        }

        /// <summary>
        /// Builds a new certificate service on each call, using the transport and key-encryption
        /// thumbprints and the hosting setting from the application parameters.
        /// </summary>
        private static BusinessObjects.service.CertificadosDigitaisService criaServicoDeCertificados(string sessionId)
        {
            var parametros = DataAccess.Context.AppDataContext.Parameters;
            return new BusinessObjects.service.CertificadosDigitaisService(sessionId,
                parametros.ThumbprintTransporteCertificados, parametros.ThumbprintKekCertificados, parametros.HospedagemDoServidor);
        }

        #endregion

        #endregion

        #endregion

        #region Relatório de Vendas

        /// <summary>
        /// Sales report between two parsed dates. Here the session check is inside the try, so an
        /// invalid session comes back as an error response and FinalizeWork runs.
        /// </summary>
        public ApiResponseDTO RelatorioDeVendas(string sessionId, string dataInicial, string dataFinal)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                var reader = new RelatorioDeVendasReader();
                var result = reader.Consulta(dataInicial.ToDateTime().Value, dataFinal.ToDateTime().Value);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(result), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion

        #region Naturezas de operações

        /// <summary>
        /// Lists all operation natures, with no filter.
        /// </summary>
        public ApiResponseDTO ListaNaturezasDeOperacoes(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var result = new NaturezaDeOperacaoReader().Lista();
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(result), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one operation nature by its converted id.
        /// </summary>
        public ApiResponseDTO ConsultaNaturezaDeOperacao(string sessionId, string idNatureza)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var result = new NaturezaDeOperacaoReader().Consulta(idNatureza.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(result), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates an operation nature. An Id of 0 creates one; any other Id is loaded,
        /// and a missing one fails. The response carries the nature's Identificador rather than the
        /// whole DTO.
        /// </summary>
        public ApiResponseDTO SalvaNaturezaDeOperacao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var dto = JsonConvert.DeserializeObject<NaturezaDeOperacaoDTO>(new StreamReader(inputStream).ReadToEnd());
                var natureza = dto.Id == 0 ? new NaturezaDeOperacaoBO() : repositorio.NaturezasDeOperacoes.Consulta(dto.Id);
                if (natureza == null)
                    throw new Exception("Natureza de operação não encontrada!");

                natureza.Atualiza(dto);

                repositorio.NaturezasDeOperacoes.Salva(natureza);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "NATUREZAS DE OPERAÇÕES", dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", natureza.Id);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(natureza.Identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes an operation nature by id without loading it first. The repository's Exclui
        /// decides what happens to a missing id. The audit record uses the requested id.
        /// </summary>
        public ApiResponseDTO ExcluiNaturezaDeOperacao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var id = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                repositorio.NaturezasDeOperacoes.Exclui(id);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "NATUREZAS DE OPERAÇÕES", "EXCLUSÃO", id);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion


        #region Fretes de Vendas

        /// <summary>
        /// Lists sales freights. The two text flags are converted with ToBool and select freights
        /// still to be settled and freights already settled, so passing both as true lists both
        /// groups.
        /// </summary>
        public ApiResponseDTO ListaFretesDeVendas(string sessionId, string incluirFretesALiquidar, string incluirFretesLiquidados)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var fretes = new FretesDeVendasReader().ListaFretes(incluirFretesALiquidar.ToBool(), incluirFretesLiquidados.ToBool());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(fretes), IsSucesso = true };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }

        }

        /// <summary>
        /// Lists the freights whose ids come as a JSON array in the body.
        /// </summary>
        public ApiResponseDTO ListaFretesDeVendasIdentificados(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var idsDosFretes = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                var fretes = new FretesDeVendasReader().ListaFretes(idsDosFretes);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(fretes), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }

        }

        #endregion

        #region Pedidos de Venda

        /// <summary>
        /// Lists sales orders that match a JSON filter.
        /// </summary>
        public ApiResponseDTO ListaPedidosDeVenda(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDePedidosDeVendaDTO>(new StreamReader(inputStream).ReadToEnd());
                var pedidos = new PedidosDeVendaReader().ListaPedidosDeVenda(filtro);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(pedidos), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists sales grouped by order according to a JSON filter.
        /// </summary>
        public ApiResponseDTO ListaVendasPorPedido(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeVendasPorPedidoDTO>(new StreamReader(inputStream).ReadToEnd());
                var vendas = new VendasPorPedidoReader().ListaVendasPorPedido(filtro);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(vendas), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one order by its internal id.
        /// </summary>
        public ApiResponseDTO ConsultaPedidoDeVenda(string sessionId, string idPedido)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var pedido = new PedidoDeVendaReader().ConsultaPedido(idPedido.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(pedido), IsSucesso = true };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        /// <summary>
        /// Finds an order by company and order number. The number is passed on as text, without
        /// conversion.
        /// </summary>
        public ApiResponseDTO ConsultaPedidoDeVendaDaEmpresaENumero(string sessionId, string idEmpresa, string numeroDoPedido)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var pedido = new PedidoDeVendaReader().ConsultaPedido(idEmpresa.ToInt(), numeroDoPedido);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(pedido), IsSucesso = true };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion

        #region Faturas

        /// <summary>
        /// Lists the invoices of one month, with year and month converted from route text.
        /// </summary>
        public ApiResponseDTO ListaFaturas(string sessionId, string ano, string mes)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var faturas = new FaturasReader().ListaFaturas(ano.ToInt(), mes.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(faturas), IsSucesso = true };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }

        }

        #endregion

        #region MDF-es

        /// <summary>
        /// Lists MDF-e manifests that match a JSON filter.
        /// </summary>
        public ApiResponseDTO ListaMDFes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeMDFesDTO>(new StreamReader(inputStream).ReadToEnd());
                var mdfes = new MDFesReader().ListaMDFes(filtro);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(mdfes), IsSucesso = true };
            }
            catch (System.Exception erro)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = erro.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one manifest by id.
        /// </summary>
        public ApiResponseDTO ConsultaMDFe(string sessionId, string idMDFe)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var mdfe = new MDFeReader().ConsultaMDFe(idMDFe.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(mdfe), IsSucesso = true };
            }
            catch (System.Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a manifest. When the registration numbers manifests automatically, a
        /// new one takes the last number plus one as a plain integer string, so a last number of 57
        /// gives "58". The returned Identificador carries the manifest number in Dados so the
        /// client sees the number assigned.
        /// </summary>
        public ApiResponseDTO SalvaMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var dto = JsonConvert.DeserializeObject<MDFeDTO>(new StreamReader(inputStream).ReadToEnd());

                var inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta(dto.IdInscricaoEstadual);
                if (inscricaoEstadual == null)
                    throw new Exception("Inscrição estadual não encontrada!");
                // A registration that already carries a repository keeps it; only a null one is
                // replaced.
                inscricaoEstadual.Repositorio = inscricaoEstadual.Repositorio ?? repositorio;

                if (dto.Id == 0 && inscricaoEstadual.IsNumeracaoAutomaticaMDFe)
                    dto.NumeroDoManifesto = string.Format("{0}", repositorio.MDFes.ConsultaNumeroDoUltimoManifesto(inscricaoEstadual.Id) + 1);

                // An Id of 0 builds a new manifest; any other Id is loaded, and a missing one
                // fails.
                var mdfe = dto.Id == 0 ? new MDFeBO() : repositorio.MDFes.ConsultaMDFe(dto.Id);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                mdfe.Atualiza(dto);

                repositorio.MDFes.SalvaMDFe(mdfe);
                repositorio.SubmitChanges();

                var identificador = mdfe.Identificador;
                identificador.Dados = mdfe.NumeroDoManifesto;

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", mdfe.Id);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a manifest transmission reported by the client, storing the Sefaz receipt
        /// number, and audits it as TRANSMISSÃO.
        /// </summary>
        public ApiResponseDTO RegistraTransmissaoDeMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var avisoDeTransmissao = JsonConvert.DeserializeObject<AvisoDeTransmissaoDeMDFeDTO>(new StreamReader(inputStream).ReadToEnd());
                var mdfe = repositorio.MDFes.ConsultaMDFe(avisoDeTransmissao.IdMDFe);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                mdfe.RegistraTransmissao(avisoDeTransmissao.NumeroReciboSefaz);

                repositorio.MDFes.SalvaMDFe(mdfe);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", "TRANSMISSÃO", avisoDeTransmissao.IdMDFe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(mdfe.Identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a manifest rejection. Rejection data is not kept on the manifest; the motive
        /// from the body goes only into the audit record.
        /// </summary>
        public ApiResponseDTO RegistraRejeicaoDeMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var avisoDeRejeicao = JsonConvert.DeserializeObject<AvisoDeRejeicaoDeMDFeDTO>(new StreamReader(inputStream).ReadToEnd());
                var mdfe = repositorio.MDFes.ConsultaMDFe(avisoDeRejeicao.IdMDFe);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                mdfe.RegistraRejeicao();

                repositorio.MDFes.SalvaMDFe(mdfe);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", "REJEIÇÃO", avisoDeRejeicao.IdMDFe, avisoDeRejeicao.Motivo);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(mdfe.Identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Writes only an audit record. The event name from the body becomes the operation type and
        /// the motive becomes the detail; no manifest is loaded or changed.
        /// </summary>
        public ApiResponseDTO RegistraRejeicaoDeEventoDeMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var avisoDeRejeicaoDeEvento = JsonConvert.DeserializeObject<AvisoDeRejeicaoDeEventoDeMDFeDTO>(new StreamReader(inputStream).ReadToEnd());
                new TransacaoRealizadaService().Salva(sessionId, "MDFes", avisoDeRejeicaoDeEvento.Evento, avisoDeRejeicaoDeEvento.IdMDFe, avisoDeRejeicaoDeEvento.Motivo);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records the authorization of a manifest with the emission date, access key, protocol and
        /// XML reported by the client.
        /// </summary>
        public ApiResponseDTO RegistraAutorizacaoDeUsoDeMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var avisoDeAutorizacaoDeUso = JsonConvert.DeserializeObject<AvisoDeAutorizacaoDeUsoDeMDFeDTO>(new StreamReader(inputStream).ReadToEnd());
                var mdfe = repositorio.MDFes.ConsultaMDFe(avisoDeAutorizacaoDeUso.IdMDFe);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                mdfe.RegistraAutorizacaoDeUso(avisoDeAutorizacaoDeUso.DataDeEmissao, avisoDeAutorizacaoDeUso.ChaveDeAcesso, avisoDeAutorizacaoDeUso.NumeroProtocoloAutorizacao, avisoDeAutorizacaoDeUso.ArquivoXml);

                repositorio.MDFes.SalvaMDFe(mdfe);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", "AUTORIZAÇÃO DE USO", avisoDeAutorizacaoDeUso.IdMDFe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a manifest cancellation. CT-es linked to the manifest are unlinked afterwards,
        /// and only when there are any, so they become available for another manifest.
        /// </summary>
        public ApiResponseDTO RegistraCancelamentoDeMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var idMDFe = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var mdfe = repositorio.MDFes.ConsultaMDFe(idMDFe);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                mdfe.RegistraCancelamento();

                repositorio.MDFes.SalvaMDFe(mdfe);
                repositorio.SubmitChanges();

                if (mdfe.CTes != null && mdfe.CTes.Any())
                {
                    repositorio.CTes.DesvinculaCTesDeMDFe(mdfe.Id);
                    repositorio.SubmitChanges();
                }

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", "CANCELAMENTO", idMDFe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records the closing of a manifest and audits it as ENCERRAMENTO.
        /// </summary>
        public ApiResponseDTO RegistraEncerramentoDeMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var idMDFe = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var mdfe = repositorio.MDFes.ConsultaMDFe(idMDFe);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                mdfe.RegistraEncerramento();

                repositorio.MDFes.SalvaMDFe(mdfe);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", "ENCERRAMENTO", idMDFe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a driver added to a manifest. The authorization XML from the body is stored as
        /// the audit detail.
        /// </summary>
        public ApiResponseDTO RegistraAdicaoDeCondutorDeMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var dto = JsonConvert.DeserializeObject<AdicaoDeCondutorEmMDFeDTO>(new StreamReader(inputStream).ReadToEnd());
                var mdfe = repositorio.MDFes.ConsultaMDFe(dto.IdMDFe);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                mdfe.RegistraAdicaoDeCondutor(dto.IdCondutor);

                repositorio.MDFes.SalvaMDFe(mdfe);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", "ADIÇÃO DE CONDUTOR", dto.IdMDFe, dto.XmlDaAutorizacao);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes a manifest. In production, authorized, closed or cancelled manifests cannot be
        /// deleted, while in other environments any of them can.
        /// </summary>
        public ApiResponseDTO ExcluiMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var id = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var mdfe = repositorio.MDFes.ConsultaMDFe(id);
                if (mdfe == null)
                    throw new Exception("MDFe não encontrado!");
                mdfe.Repositorio = repositorio;

                if (mdfe.IsAmbienteProducao)
                {
                    if (mdfe.IsAutorizado)
                        throw new Exception("Operação não permitida para MDFe autorizado!");

                    if (mdfe.IsEncerrado)
                        throw new Exception("Operação não permitida para MDFe encerrado!");

                    if (mdfe.IsCancelado)
                        throw new Exception("Operação não permitida para MDFe cancelado!");
                }

                #region Em caso de numeração automática, exclui apenas o último manifesto

                // With automatic numbering in production, only the highest number may be deleted.
                // A last number of 57 with this manifest at 55 is refused; 57 passes.
                if (mdfe.IsAmbienteProducao && mdfe.InscricaoEstadual.IsNumeracaoAutomaticaMDFe)
                {
                    var numeroDoUltimoManifesto = repositorio.MDFes.ConsultaNumeroDoUltimoManifesto(mdfe.IdInscricaoEstadual);
                    var numeroDoManifestoConsultado = mdfe.NumeroDoManifesto.ToInt();
                    if (numeroDoManifestoConsultado < numeroDoUltimoManifesto)
                        throw new Exception("Exclusão não permitida para impedir quebra de sequência da numeração!");
                }

                #endregion

                repositorio.MDFes.ExcluiMDFe(id);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "MDFes", "EXCLUSÃO", id);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion

        #region CT-es

        /// <summary>
        /// Lists CT-es that match a JSON filter.
        /// </summary>
        public ApiResponseDTO ListaCTes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeCTesDTO>(new StreamReader(inputStream).ReadToEnd());
                var ctes = new CTesReader().ListaCTes(filtro);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(ctes), IsSucesso = true };
            }
            catch (System.Exception erro)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = erro.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists the CT-es whose ids come as a JSON array, using CTeReader rather than CTesReader.
        /// </summary>
        public ApiResponseDTO ListaCTesIdentificados(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ids = JsonConvert.DeserializeObject<IEnumerable<int>>(new StreamReader(inputStream).ReadToEnd());
                var ctes = new CTeReader().ListaCTes(ids);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(ctes), IsSucesso = true };
            }
            catch (System.Exception erro)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = erro.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists CT-es not linked to any manifest, using the same filter type as ListaCTes.
        /// </summary>
        public ApiResponseDTO ListaCTesSemMDFe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeCTesDTO>(new StreamReader(inputStream).ReadToEnd());
                var ctes = new CTesReader().ListaCTesSemMDFe(filtro);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(ctes), IsSucesso = true };
            }
            catch (System.Exception erro)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = erro.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one CT-e by id.
        /// </summary>
        public ApiResponseDTO ConsultaCTe(string sessionId, string idCTe)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var cte = new CTeReader().ConsultaCTe(idCTe.ToInt());
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(cte), IsSucesso = true };
            }
            catch (System.Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns the raw last CT-e number of a registration. SalvaCTe adds one to the same value
        /// when it numbers automatically.
        /// </summary>
        public ApiResponseDTO ConsultaNumeroDoUltimoCTe(string sessionId, string idInscricaoEstadual)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var idInscricaoEstadual_ = idInscricaoEstadual.ToInt();
                var numero = new Repositorio().CTes.ConsultaNumeroDoUltimoCTe(idInscricaoEstadual_);
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(numero), IsSucesso = true };
            }
            catch (System.Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a CT-e in one transaction. It registers or updates the sender and
        /// recipient, numbers new documents, saves the CT-e, books its accounting entry and audits
        /// the CT-e, its installments and the entry. The client/supplier cache is cleared whatever
        /// the outcome.
        /// </summary>
        public ApiResponseDTO SalvaCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var dto = JsonConvert.DeserializeObject<CTeDTO>(new StreamReader(inputStream).ReadToEnd());

                var inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta(dto.IdInscricaoEstadual);
                if (inscricaoEstadual == null)
                    throw new Exception("Inscrição estadual não encontrada!");
                inscricaoEstadual.Repositorio = inscricaoEstadual.Repositorio ?? repositorio;

                // A new CT-e on a registration with automatic numbering takes the last number plus
                // one; otherwise the number sent in the DTO is kept.
                if (dto.Id == 0 && inscricaoEstadual.IsNumeracaoAutomaticaCTe)
                    dto.Identificacao.NumeroDoCTe = string.Format("{0}", repositorio.CTes.ConsultaNumeroDoUltimoCTe(inscricaoEstadual.Id) + 1);

                #region Cadastra remetente (caso não exista)

                // The sender is matched by CNPJ, CPF and state registration. A match is updated
                // from the DTO, and no match creates a new record. Its id is written back to the
                // DTO before cte.Atualiza reads it.
                var remetente = repositorio.ClientesFornecedores.ConsultaPeloCnpjCpfInscricaoEstadual(dto.Remetente.Cnpj, dto.Remetente.Cpf, dto.Remetente.InscricaoEstadual) ?? new ClienteFornecedorBO();
                remetente.Repositorio = remetente.Repositorio ?? repositorio;

                remetente.Atualiza(dto.Remetente);
                repositorio.ClientesFornecedores.Salva(remetente);
                repositorio.SubmitChanges();
                dto.Remetente.Id = remetente.Id;

                #endregion

                #region Cadastra destinatário (caso não exista)

                // The recipient follows the same match-or-create rule as the sender.
                var destinatario = repositorio.ClientesFornecedores.ConsultaPeloCnpjCpfInscricaoEstadual(dto.Destinatario.Cnpj, dto.Destinatario.Cpf, dto.Destinatario.InscricaoEstadual) ?? new ClienteFornecedorBO();
                destinatario.Repositorio = destinatario.Repositorio ?? repositorio;

                destinatario.Atualiza(dto.Destinatario);
                repositorio.ClientesFornecedores.Salva(destinatario);
                repositorio.SubmitChanges();
                dto.Destinatario.Id = destinatario.Id;

                #endregion

                // An Id of 0 or less builds a CT-e with empty cargo, documents and billing, so
                // Atualiza has nested objects to fill.
                var cte = dto.Id <= 0 ? new CTeBO
                {
                    Carga = new CTeBO.CargaBO(),
                    Documentos = new CTeBO.DocumentosBO(),
                    Cobranca = new CTeBO.CobrancaBO
                    {
                        Duplicatas = new List<CTeBO.DuplicataBO>(),
                        Fatura = new CTeBO.FaturaBO()
                    }
                } : repositorio.CTes.ConsultaCTe(dto.Id);
                if (cte == null)
                    throw new Exception("CTe não encontrado!");
                cte.Repositorio = repositorio;

                cte.Atualiza(dto);
                repositorio.CTes.SalvaCTe(cte);
                repositorio.SubmitChanges();

                var identificador = cte.Identificador; //contem o número do CTe definido automaticamente ou informado pelo usuário
                identificador.Dados = cte.Identificacao.NumeroDoCTe;

                // Accounting is generated from the saved CT-e and stored as its own entry. The
                // CT-e is submitted first, so its Id and installments exist when the entry is
                // built.
                var contabilizacao = cte.Contabiliza();
                repositorio.LancamentosContabeis.Salva(contabilizacao);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "CTes", dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", cte.Id);

                #region Transações para as parcelas

                // For each billing installment in the DTO, the saved installment with the same
                // number supplies the receivable id for its audit record. An installment the saved
                // CT-e does not have is skipped.
                foreach (var duplicata in dto.Cobranca.Duplicatas)
                {
                    var parcela = (from dupl in cte.Cobranca.Duplicatas where dupl.NumeroDaParcela == duplicata.NumeroDaParcela select dupl).FirstOrDefault();
                    if (parcela != null)
                        new TransacaoRealizadaService().Salva(sessionId, "CONTAS A RECEBER", duplicata.IdContaAReceber == 0 ? "INCLUSÃO" : "ALTERAÇÃO", parcela.IdContaAReceber);
                    new TransacaoRealizadaService().Salva(sessionId, "LANÇAMENTOS CONTÁBEIS", dto.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", contabilizacao.Id);
                }

                #endregion

                WorkingUnit.CommitTransaction();

                // The client/supplier cache for this database is cleared after the commit and
                // again after a rollback, because senders and recipients may have been created or
                // updated.
                CacheProvider.RecuperaCache(WorkingUnit.DatabaseName).ClientesFornecedores = null;

                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();

                CacheProvider.RecuperaCache(WorkingUnit.DatabaseName).ClientesFornecedores = null;

                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a CT-e transmission reported by the client, storing the access key.
        /// </summary>
        public ApiResponseDTO RegistraTransmissaoDeCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var avisoDeTransmissao = JsonConvert.DeserializeObject<AvisoDeTransmissaoDeCTeDTO>(new StreamReader(inputStream).ReadToEnd());
                var cte = repositorio.CTes.ConsultaCTe(avisoDeTransmissao.IdCTe);
                if (cte == null)
                    throw new Exception("CTe não encontrado!");
                cte.Repositorio = repositorio;

                cte.RegistraTransmissao(avisoDeTransmissao.ChaveDeAcesso);

                repositorio.CTes.SalvaCTe(cte);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "CTes", "TRANSMISSÃO", avisoDeTransmissao.IdCTe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(cte.Identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a CT-e rejection with its access key and XML. The motive goes into the audit
        /// record.
        /// </summary>
        public ApiResponseDTO RegistraRejeicaoDeCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var avisoDeRejeicao = JsonConvert.DeserializeObject<AvisoDeRejeicaoDeCTeDTO>(new StreamReader(inputStream).ReadToEnd());
                var cte = repositorio.CTes.ConsultaCTe(avisoDeRejeicao.IdCTe);
                if (cte == null)
                    throw new Exception("CTe não encontrado!");
                cte.Repositorio = repositorio;

                cte.RegistraRejeicao(avisoDeRejeicao.ChaveDeAcesso, avisoDeRejeicao.ArquivoXml);

                repositorio.CTes.SalvaCTe(cte);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "CTes", "REJEIÇÃO", avisoDeRejeicao.IdCTe, avisoDeRejeicao.Motivo);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true, Dados = JsonConvert.SerializeObject(cte.Identificador) };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Writes only an audit record. The event name becomes the operation type and the motive
        /// its detail; no CT-e is loaded.
        /// </summary>
        public ApiResponseDTO RegistraRejeicaoDeEventoDeCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var avisoDeRejeicaoDeEvento = JsonConvert.DeserializeObject<AvisoDeRejeicaoDeEventoDeMDFeDTO>(new StreamReader(inputStream).ReadToEnd());
                new TransacaoRealizadaService().Salva(sessionId, "CTes", avisoDeRejeicaoDeEvento.Evento, avisoDeRejeicaoDeEvento.IdMDFe, avisoDeRejeicaoDeEvento.Motivo);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a CT-e authorization with the protocol, access key and XML reported by the
        /// client.
        /// </summary>
        public ApiResponseDTO RegistraAutorizacaoDeUsoDeCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var avisoDeAutorizacaoDeUso = JsonConvert.DeserializeObject<AvisoDeAutorizacaoDeUsoDeCTeDTO>(new StreamReader(inputStream).ReadToEnd());
                var cte = repositorio.CTes.ConsultaCTe(avisoDeAutorizacaoDeUso.IdCTe);
                if (cte == null)
                    throw new Exception("CTe não encontrado!");
                cte.Repositorio = repositorio;

                cte.RegistraAutorizacaoDeUso(avisoDeAutorizacaoDeUso.NumeroProtocoloAutorizacao, avisoDeAutorizacaoDeUso.ChaveDeAcesso, avisoDeAutorizacaoDeUso.ArquivoXml);

                repositorio.CTes.SalvaCTe(cte);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "CTes", "AUTORIZAÇÃO DE USO", avisoDeAutorizacaoDeUso.IdCTe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records a CT-e cancellation and audits it.
        /// </summary>
        public ApiResponseDTO RegistraCancelamentoDeCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var idCTe = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var cte = repositorio.CTes.ConsultaCTe(idCTe);
                if (cte == null)
                    throw new Exception("CTe não encontrado!");
                cte.Repositorio = repositorio;

                cte.RegistraCancelamento();

                repositorio.CTes.SalvaCTe(cte);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "CTes", "CANCELAMENTO", idCTe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records the closing of a CT-e and audits it.
        /// </summary>
        public ApiResponseDTO RegistraEncerramentoDeCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var idCTe = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var cte = repositorio.CTes.ConsultaCTe(idCTe);
                if (cte == null)
                    throw new Exception("CTe não encontrado!");
                cte.Repositorio = repositorio;

                cte.RegistraEncerramento();

                repositorio.CTes.SalvaCTe(cte);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "CTes", "ENCERRAMENTO", idCTe);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Writes only an audit record that the CT-e was e-mailed, with the address as the detail.
        /// </summary>
        public ApiResponseDTO RegistraEnvioDeCTePorEmail(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var avisoEnvioPorEmail = JsonConvert.DeserializeObject<AvisoDeEnvioDeCTePorEmailDTO>(new StreamReader(inputStream).ReadToEnd());
                new TransacaoRealizadaService().Salva(sessionId, "CTes", "ENVIO POR E-MAIL", avisoEnvioPorEmail.IdCTe, avisoEnvioPorEmail.Email);

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        /// <summary>
        /// Deletes a CT-e together with its accounting entry, receivable installments and IBS/CBS
        /// record, all in one transaction. It uses the same production and numbering rules as
        /// manifest deletion. Installments that have any amount received block the deletion.
        /// </summary>
        public ApiResponseDTO ExcluiCTe(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                var id = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var cte = repositorio.CTes.ConsultaCTe(id);
                if (cte == null)
                    throw new Exception("CTe não encontrado!");
                cte.Repositorio = repositorio;

                if (cte.IsAmbienteProducao)
                {
                    if (cte.IsAutorizado)
                        throw new Exception("Operação não permitida para CTe autorizado!");

                    if (cte.IsEncerrado)
                        throw new Exception("Operação não permitida para CTe encerrado!");

                    if (cte.IsCancelado)
                        throw new Exception("Operação não permitida para CTe cancelado!");
                }

                #region Em caso de numeração automática, exclui apenas o último cte

                // With automatic numbering in production, only the CT-e with the highest number
                // may be deleted, which keeps the sequence without gaps.
                if (cte.IsAmbienteProducao && cte.InscricaoEstadual.IsNumeracaoAutomaticaCTe)
                {
                    var numeroDoUltimoCTe = repositorio.CTes.ConsultaNumeroDoUltimoCTe(cte.IdInscricaoEstadual);
                    var numeroDoCTeConsultado = cte.Identificacao.NumeroDoCTe.ToInt();
                    if (numeroDoCTeConsultado < numeroDoUltimoCTe)
                        throw new Exception("Exclusão não permitida para impedir quebra de sequência da numeração!");
                }

                #endregion

                #region Exclusão do lançamento contábil

                // The entry is checked against its agricultural year before it is deleted, and a
                // failure aborts the whole deletion.
                var lancamento = repositorio.LancamentosContabeis.Consulta("CTe", id);
                if (lancamento != null)
                {
                    lancamento.Repositorio = repositorio;

                    lancamento.ValidaAnoAgricola();

                    repositorio.LancamentosContabeis.Exclui("CTe", id);
                }

                #endregion

                #region Exclusão das parcelas

                // Only installments already linked to a receivable (id greater than 0) are
                // considered, and duplicate ids are collapsed.
                var idParcelas = cte.Cobranca.Duplicatas
                    .Select(d => d.IdContaAReceber)
                    .Where(idConta => idConta > 0)
                    .Distinct()
                    .ToList();

                // Any received amount other than zero blocks the deletion. For example, 50
                // received on a 300 installment is enough.
                if (idParcelas.Any())
                {
                    // 1) Buscar parcelas no banco
                    var parcelas = repositorio.ContasAReceber.Lista(idParcelas);

                    // 2) Validar recebimento parcial
                    var parcelasComRecebimento = parcelas
                        .Where(c => c.ValorRecebido != 0)
                        .ToList();

                    if (parcelasComRecebimento.Any())
                        throw new Exception("Não é possível excluir o CTe, pois existem recebimentos vinculados às parcelas!");

                    // 3) Excluir as parcelas
                    repositorio.ContasAReceber.Exclui(parcelas);
                }

                #endregion

                #region Exclui registro de IBS/CBS

                // The IBS/CBS record is removed by document type and id before the CT-e itself.
                repositorio.IbsCbs.ExcluiIbsCbs("CTe", id);

                #endregion

                #region Exclui CTe

                repositorio.CTes.ExcluiCTe(id);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, "CTes", "EXCLUSÃO", id);

                #region Transação do lançamento contábil

                // The entry was loaded before it was deleted, so its Id is still available for the
                // audit record.
                if (lancamento != null)
                    new TransacaoRealizadaService().Salva(
                        sessionId,
                        "LANÇAMENTOS CONTÁBEIS",
                        "EXCLUSÃO",
                        lancamento.Id
                    );

                #endregion

                #region Transações das parcelas

                // One audit record is written per installment id, matching the receivables deleted
                // above.
                foreach (var idParcela in idParcelas)
                    new TransacaoRealizadaService().Salva(sessionId, "CONTAS A RECEBER", "EXCLUSÃO", idParcela);

                #endregion

                #endregion

                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO { IsSucesso = true };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #region Auxiliares

        /// <summary>
        /// Lists the tax situation table for the client.
        /// </summary>
        public ApiResponseDTO ListaSituacoesTributarias(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var itens = new SituacaoTributariaReader().ListaSituacoesTributarias();
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(itens), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Lists the tax class table for the client.
        /// </summary>
        public ApiResponseDTO ListaClassesTributarias(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var itens = new ClasseTributariaReader().ListaClassesTributarias();
                return new ApiResponseDTO { Dados = JsonConvert.SerializeObject(itens), IsSucesso = true };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO { IsSucesso = false, Mensagem = e.Message };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #endregion

        #endregion

    }
}
