/*
 * Exposes grain-handling operations as service endpoints: freight and load reports, inbound
 * romaneios, product classifications, reception cost tables, storage contracts, storage cost
 * calculation, technical losses, retention transfers, the billing queue and estimated product
 * costs. Every endpoint validates the session, opens the session's unit of work with
 * WorkingUnit.Init and releases it with WorkingUnit.FinalizeWork in a finally block. Between those
 * calls it works through a reader or a fresh Repositorio. Most write endpoints wrap their changes
 * in a transaction, persist them with SubmitChanges, record an audit entry through
 * TransacaoRealizadaService and commit only at the end. Request bodies arrive as JSON streams read
 * with Newtonsoft.Json, and results return as JSON text in ApiResponseDTO.Dados. Exceptions raised
 * inside the try blocks come back as Mensagem instead of being rethrown.
 */
using BusinessObjects.service;

using DataAccess.Context;
using DataAccess.Reader;
using DataAccess.Repository;

using DataTransfer.DTO;
using DataTransfer.Proxy;

using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Graos;
using Domain.IRPF;

using Infra.TypeExtension;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VeldeVik.services
{
    /// <summary>
    /// The class has no fields, and each method creates its own Repositorio, readers and
    /// StreamReader, so calls share nothing through this class.
    /// </summary>
    public class GraosAPIService : IGraosAPIService
    {
        #region Fretes de grãos
        /// <summary>
        /// Returns the grain freight report for one agricultural year and harvest, serialized as
        /// JSON in Dados.
        /// </summary>
        public ApiResponseDTO ListaFretes(string sessionId, string idAnoAgricola, string safra)
        {
            try
            {
                // Session validation sits inside the try here, so an invalid session becomes an
                // IsSucesso = false response and FinalizeWork still runs; most other endpoints
                // validate before the try.
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                // The year id arrives as text from the caller and is converted with the ToInt
                // extension before it reaches the reader.
                FretesDeGraosDTO fretesDTO = new FretesDeGraosReader().ListaFretes(idAnoAgricola.ToInt(), safra);
                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(fretesDTO),
                };
            }
            catch (Exception ex)
            {
                // Read-only path with no transaction started, so failure only needs to report the
                // message.
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                // Runs on success and failure alike, so the unit opened by Init is always released
                // once the try has been entered.
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Same freight report, but restricted to the freights whose ids are posted in the body as
        /// a JSON integer array, for example [12, 15].
        /// </summary>
        public ApiResponseDTO ListaFretesIdentificados(string sessionId, Stream inputStream)
        {
            // Because this check sits outside the try, a failed validation propagates to the
            // caller as an exception instead of a failure response, and the finally block is not
            // reached.
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                // The body "[12, 15]" becomes a List<int> holding 12 and 15; malformed JSON throws
                // here and ends in the failure response.
                var ids = JsonConvert.DeserializeObject<List<int>>(json);

                FretesDeGraosDTO fretesDTO = new FretesDeGraosReader().ListaFretes(ids);

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(fretesDTO),
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Romaneios
        /// <summary>
        /// Creates or updates an inbound romaneio, then rebuilds its stock movement and its
        /// accounting entries and refreshes the IRPF records, all in one transaction. Returns the
        /// romaneio's Identificador.
        /// </summary>
        public ApiResponseDTO SalvaRomaneioDeEntrada(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                // Every step below runs inside this transaction, so if any save or validation
                // throws, the catch rolls back the romaneio, movement and entry changes together.
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();
                // Collects only the entries created in this call, which are handed to the IRPF
                // update at the end; it may hold zero, one or two entries.
                var lancamentos = new List<LancamentoContabilBO>();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var romaneioDTO = JsonConvert.DeserializeObject<RomaneioDeEntradaDTO>(json);

                // Id 0 means a new romaneio; any other Id loads the stored one, and an unknown Id
                // yields null and the "not found" error below.
                var romaneio = romaneioDTO.Id == 0 ?
                     new RomaneioDeEntradaBO() :
                     repositorio.RomaneiosDeEntrada.ConsultaRomaneio(romaneioDTO.Id);

                if (romaneio == null)
                    throw new Exception("Romaneio não encontrado!");

                // Attaches this request's repositorio to the romaneio before Atualiza and the
                // later Gera/Contabiliza calls run on it.
                romaneio.Repositorio = repositorio;

                romaneio.Atualiza(romaneioDTO);

                repositorio.RomaneiosDeEntrada.SalvaRomaneio(romaneio);

                // Persists the romaneio before its stock movement is generated and before related
                // records are replaced.
                repositorio.SubmitChanges();

                // Old movements are captured before they are deleted so the contract limit check
                // can weigh the new movement against the ones it replaces; a new romaneio has
                // none.
                var movimentosOld = romaneioDTO.Id > 0 ?
                    repositorio.MovimentosDeEstoque.ListaMovimentos("Romaneio",romaneioDTO.Id) :
                    new List<MovimentoDeEstoqueBO>();

                // On edit, the previous movements are deleted rather than updated, and a single
                // freshly generated movement takes their place.
                if (romaneioDTO.Id > 0)
                    repositorio.MovimentosDeEstoque.ExcluiMovimentos("Romaneio", romaneioDTO.Id);

                MovimentoDeEstoqueBO movimento = romaneio.GeraMovimentoDeEstoque();

                repositorio.MovimentosDeEstoque.SalvaMovimento(movimento);

                // Saves the new movement before the balance and contract-limit checks, so they run
                // with it in place; if either throws, the catch rolls everything back.
                repositorio.SubmitChanges();

                repositorio.SaldosDeEstoque.Valida(movimento);

                repositorio.ContratosDeArmazenagem.ValidaLimitesDeQuantidade(new[] { movimento },
                                                                              movimentosOld);

                // On edit, the previous stock-entry accounting entry is always removed, then
                // recreated only for LAVOURA origins. For example, changing the origin from
                // LAVOURA to another type leaves no entry behind.
                if (romaneioDTO.Id > 0)
                    repositorio.LancamentosContabeis.Exclui("Romaneio", romaneioDTO.Id);

                if (romaneio.TipoDeOrigem == "LAVOURA")
                {
                    var lancamento = romaneio.ContabilizaEntradaEmEstoque(movimento);

                    repositorio.LancamentosContabeis.Salva(lancamento);

                    lancamentos.Add(lancamento);
                }

                // The old freight entry is likewise removed on every edit before deciding whether
                // a new one is needed.
                if (romaneioDTO.Id > 0)
                    repositorio.LancamentosContabeis.Exclui("FreteDeGraos", romaneioDTO.Id);

                // The test uses the DTO's ValorLiquidoFrete, so a value of 0 (or below) posts no
                // freight entry, and on edit the earlier one has already been deleted above.
                if (romaneioDTO.ValorLiquidoFrete > 0)
                {
                    var lancamento = romaneio.ContabilizaFreteAPagar();

                    lancamento.Repositorio = repositorio;

                    repositorio.LancamentosContabeis.Salva(lancamento);

                    lancamentos.Add(lancamento);
                }

                // The new entries are persisted before the IRPF update receives them.
                repositorio.SubmitChanges();

                // Called even when the list is empty, for example for a non-LAVOURA romaneio with
                // no freight.
                new LancamentoIRPFService(repositorio).AtualizaLancamentoIRPF(lancamentos);

                // The audit operation follows the incoming Id: 0 records INCLUSÃO, anything else
                // ALTERAÇÃO, while the object id logged is the saved romaneio's Id.
                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CARGAS DE GRÃOS",
                                                      romaneioDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO",
                                                      romaneio.Id);

                // Committing only here means the three earlier SubmitChanges calls stay
                // provisional until all validations and the IRPF update succeed.
                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(romaneio.Identificador),
                };
            }
            catch (Exception ex)
            {
                // Undoes every SubmitChanges made since StartTransaction in this call.
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Checks the documents in the body against existing romaneios without writing anything. A
        /// success response with no Dados means no duplicate was found, while a duplicate surfaces
        /// as the validator's exception message in Mensagem.
        /// </summary>
        public ApiResponseDTO VerificaDuplicidadesEmRomaneio(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var documentos = JsonConvert.DeserializeObject<DocumentosDeRomaneioDTO>(json);

                // Only romaneios matching the posted documents are loaded, and the validator
                // compares against that subset.
                var romaneios = repositorio.Romaneios.ListaRomaneiosCoincidentes(documentos);

                repositorio.Associa(romaneios);

                new RomaneioValidator().VerificaDuplicidades(documentos, romaneios);

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes a romaneio whose id is posted as a bare JSON integer, for example 42, together
        /// with its stock movements and its stock and freight accounting entries, plus their IRPF
        /// records where applicable.
        /// </summary>
        public ApiResponseDTO ExcluiRomaneio(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                int idRomaneio = JsonConvert.DeserializeObject<int>(json);

                var romaneio = repositorio.RomaneiosDeEntrada.ConsultaRomaneio(idRomaneio);
                
                if (romaneio == null)
                    throw new Exception("Romaneio não encontrado!");

                romaneio.Repositorio = repositorio;

                // A romaneio whose freight payment is already authorized is refused before
                // anything is removed.
                if (romaneio.IdAutorizacaoDePagamentoDoFrete != null)
                    throw new Exception("Pagamento do frete já autorizado. Exclusão não permitida!");

                var movimentos = repositorio.MovimentosDeEstoque.ListaMovimentos("Romaneio", idRomaneio);

                // Movements are removed and saved first, then Valida receives the removed list so
                // the affected balances are checked without them; a romaneio with no movements
                // skips both.
                if (movimentos.Any())
                {
                    repositorio.MovimentosDeEstoque.ExcluiMovimentos("Romaneio", idRomaneio);

                    repositorio.SubmitChanges();

                    repositorio.SaldosDeEstoque.Valida(movimentos);
                }

                // The stock-entry accounting entry is looked up by origin type "Romaneio" and the
                // romaneio id.
                var lancamento = repositorio.LancamentosContabeis.Consulta("Romaneio", idRomaneio);

                if (lancamento != null)
                {
                    lancamento.Repositorio = repositorio;

                    // The entry's agricultural-year check runs before deletion, so a failure here
                    // aborts the whole removal.
                    lancamento.ValidaAnoAgricola();

                    repositorio.LancamentosContabeis.Exclui(lancamento.Id);
                    
                    // The IRPF record is removed only when IRPF is enabled and the entry date is
                    // strictly after the IRPF closing date; an entry dated on or before that date
                    // keeps its IRPF record.
                    if (repositorio.ParametrosDeSistema.IsIrpfAtivado && lancamento.DataReferencia > repositorio.ParametrosDeSistema.DataDeEncerramentoIrpf)
                        repositorio.LancamentosIRPF.ExcluiLancamentoDaOrigem(lancamento.Id);
                }

                // The freight entry follows the same IRPF rule, but without the agricultural-year
                // check applied to the stock entry above.
                var lancamentoFrete = repositorio.LancamentosContabeis.Consulta("FreteDeGraos", idRomaneio);

                if (lancamentoFrete != null)
                {
                    repositorio.LancamentosContabeis.Exclui(lancamentoFrete.Id);

                    if (repositorio.ParametrosDeSistema.IsIrpfAtivado && lancamentoFrete.DataReferencia > repositorio.ParametrosDeSistema.DataDeEncerramentoIrpf)
                        repositorio.LancamentosIRPF.ExcluiLancamentoDaOrigem(lancamentoFrete.Id);
                }

                // Dependent records are saved as removed before the romaneio itself is deleted
                // through repositorio.Romaneios, a different set from RomaneiosDeEntrada used for
                // the lookup.
                repositorio.SubmitChanges();

                repositorio.Romaneios.ExcluiRomaneio(idRomaneio);

                repositorio.SubmitChanges();

                // The audit record uses the request's id because the romaneio has already been
                // removed.
                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CARGAS DE GRÃOS",
                                                      "EXCLUSÃO",
                                                      idRomaneio);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Cargas por lavoura
        /// <summary>
        /// Returns the loads-by-field report for one crop and agricultural year; both ids arrive as
        /// text and are converted with ToInt, and validation sits inside the try as in ListaFretes.
        /// </summary>
        public ApiResponseDTO ListaCargasPorLavoura(string sessionId, string idCultura, string idAnoAgricola)
        {
            try
            {
                SessionController.ValidateSession(sessionId);
                WorkingUnit.Init(sessionId);
                CargasPorLavouraDTO cargasPorCultura = new CargasPorLavouraReader().ConsultaRelatorio(idCultura.ToInt(), idAnoAgricola.ToInt());
                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(cargasPorCultura),
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Classificações de Produtos
        /// <summary>
        /// Lists product classifications matching the filter DTO posted as JSON; read-only, so no
        /// transaction is opened.
        /// </summary>
        public ApiResponseDTO ListaClassificacoesDeProdutos(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var filtroDTO = JsonConvert.DeserializeObject<FiltroDeClassificacoesDeProdutosDTO>(json);

                var resultado = new ClassificacoesDeProdutosReader().ListaClassificacoes(filtroDTO);

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(resultado),
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a product classification and returns its Identificador, refusing a
        /// weighing ticket already linked to another classification.
        /// </summary>
        public ApiResponseDTO SalvaClassificacaoDeProduto(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var classificacaoDTO = JsonConvert.DeserializeObject<ClassificacaoDeProdutoDTO>(json);

                // One weighing can back only one classification. Excluding the classification's
                // own Id lets it be re-saved with its ticket: classification 8 on weighing 20
                // saves again, but a new one (Id 0) on weighing 20 is refused.
                if (classificacaoDTO.IdPesagem != null)
                {
                    if (repositorio.ClassificacoesDeProdutos.ListaClassificacoesDaPesagem(classificacaoDTO.IdPesagem.Value).Any(c => c.Id != classificacaoDTO.Id))
                    {
                        var pesagem = repositorio.Pesagens.ConsultaPesagem(classificacaoDTO.IdPesagem.Value);

                        // The weighing is loaded only to name its ticket in the message; if it is
                        // not found, the ?. leaves the ticket number blank.
                        throw new Exception($"O ticket {pesagem?.NumeroDoTicket} já foi vinculado a outra classificação!");
                    }
                }

                // Id 0 creates a new classification; any other Id loads the stored one, and null
                // means the id is unknown.
                var classificacao = classificacaoDTO.Id == 0 ?
                                    new ClassificacaoDeProdutoBO() :
                                    repositorio.ClassificacoesDeProdutos.Consulta(classificacaoDTO.Id);

                if (classificacao == null)
                    throw new Exception("Classificação do produto não encontrada!");

                classificacao.Repositorio = repositorio;

                classificacao.Atualiza(classificacaoDTO);

                repositorio.ClassificacoesDeProdutos.Salva(classificacao);

                // Persists before the audit entry so the logged id belongs to the saved
                // classification.
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CLASSIFICAÇÕES DE PRODUTOS",
                                                      classificacaoDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO",
                                                      classificacao.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(classificacao.Identificador),
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Tabelas de Custos de Recepção
        /// <summary>
        /// Lists all reception cost tables as proxy objects serialized into Dados.
        /// </summary>
        public ApiResponseDTO ListaTabelasDeCustosDeRecepcao(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                List<TabelaDeCustosDeRecepcaoProxy> tabelas = new TabelaDeCustosDeRecepcaoReader().ListaTabelas();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(tabelas),
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one reception cost table by id; unlike the contract lookup there is no null
        /// check here, so a missing table serializes as the JSON text null with IsSucesso true.
        /// </summary>
        public ApiResponseDTO ConsultaTabelaDeCustosDeRecepcao(string sessionId, string idTabela)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                TabelaDeCustosDeRecepcaoDTO tabela = new TabelaDeCustosDeRecepcaoReader().ConsultaTabela(idTabela.ToInt());

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(tabela),
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a reception cost table and returns its Identificador.
        /// </summary>
        public ApiResponseDTO SalvaTabelaDeCustosDeRecepcao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var tabelaDTO = JsonConvert.DeserializeObject<TabelaDeCustosDeRecepcaoDTO>(json);

                var tabela = tabelaDTO.Id == 0 ?
                    new TabelaDeCustosDeRecepcaoBO() :
                    repositorio.TabelasDeCustosDeRecepcao.Consulta(tabelaDTO.Id);

                if (tabela == null)
                    throw new Exception("Tabela não encontrada!");

                // A loaded table keeps any repository it already carries, and only a table without
                // one, such as a new instance, receives this request's repositorio.
                tabela.Repositorio = tabela.Repositorio ?? repositorio;

                tabela.Atualiza(tabelaDTO);

                repositorio.TabelasDeCustosDeRecepcao.SalvaTabela(tabela);

                repositorio.SubmitChanges();

                // The operation label follows the incoming Id: 0 is INCLUSÃO, otherwise ALTERAÇÃO.
                string operacao = tabelaDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "TABELAS DE CUSTOS DE RECEPÇÃO",
                                                      operacao,
                                                      tabela.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(tabela.Identificador),
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes the reception cost table whose id is posted as a bare JSON integer; no lookup
        /// precedes the delete, so handling of an unknown id rests with ExcluiTabela.
        /// </summary>
        public ApiResponseDTO ExcluiTabelaDeCustosDeRecepcao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var id = JsonConvert.DeserializeObject<int>(json);

                var repositorio = new Repositorio();

                repositorio.TabelasDeCustosDeRecepcao.ExcluiTabela(id);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "TABELAS DE CUSTOS DE RECEPÇÃO",
                                                      "EXCLUSÃO",
                                                      id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Custos de Armazenagem
        #region Cálculo
        /// <summary>
        /// Calculates and saves storage costs for each selected contract and one stock item over
        /// the requested fortnight range, but only when no selected contract has pending data for
        /// that item.
        /// </summary>
        public ApiResponseDTO CalculaCustosDeArmazenagem(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var parametros = JsonConvert.DeserializeObject<ParametrosCustosDeArmazenagemDTO>(json);

                // A null or empty contract list is refused before anything is loaded.
                if (parametros.IdsContratos == null || !parametros.IdsContratos.Any())
                    throw new Exception("Nenhum contrato selecionado!");

                var contratos = new List<ContratoDeArmazenagemBO>();

                // Duplicate ids are loaded once: [3, 3, 7] loads contracts 3 and 7. Any id that is
                // not found aborts the whole request.
                foreach (int idContrato in parametros.IdsContratos.Distinct())
                {
                    var contrato = repositorio.ContratosDeArmazenagem.Consulta(idContrato);

                    if (contrato == null)
                        throw new Exception($"Contrato de armazenagem {idContrato} não encontrado!");

                    contrato.Repositorio = repositorio;

                    contratos.Add(contrato);
                }

                // Pending items are gathered from every contract before any cost is calculated, so
                // one incomplete contract blocks the calculation for all of them.
                var pendencias = contratos.SelectMany(c => c.ListaPendenciasParaCalculo(parametros.IdItemDeEstoque)).ToList();

                if (pendencias.Any())
                {
                    var item = repositorio.ItensDeEstoque.Consulta(parametros.IdItemDeEstoque)?.Nome;

                    // Pending items are listed one per line after a blank line, under the item's
                    // name; an unknown item leaves the name blank through the ?.
                    throw new Exception($"Cálculo não realizado. Complete os contratos para o produto {item}:\r\n\r\n" +
                                        string.Join("\r\n", pendencias));
                }

                // One service instance over the shared repositorio is reused for every contract.
                var service = new CustoDeArmazenagemService(repositorio);

                var ids = new List<int>();

                foreach (var contrato in contratos)
                {
                    var produto = contrato.ConsultaProduto(parametros.IdItemDeEstoque);

                    // The contract's product settings feed the per-contract parameters; the .Value
                    // reads throw InvalidOperationException if any of those nullable settings is
                    // null, which ends in the failure response and a rollback.
                    var parametrosContrato = parametros.ParaContrato(contrato.IdLocalDeArmazenagem,
                                                                     produto.IdTabelaDeCustosDeRecepcao.Value,
                                                                     produto.FormaDeCobrancaDosCustosDeRecepcao,
                                                                     produto.FormaDeCobrancaDosCustosDeArmazenagem,
                                                                     produto.TaxaDeArmazenagem.Value,
                                                                     produto.PercentagemDeQuebraTecnica.Value);

                    // Moisture readings per romaneio cover the contract's storage locations and
                    // the item from the first day of the initial fortnight to the last day of the
                    // final fortnight.
                    var umidadesPorRomaneio = new UmidadePorRomaneioReader().ListaUmidadesPorRomaneio(parametrosContrato.IdsLocaisDeArmazenagem,
                                                                                                       parametros.IdItemDeEstoque,
                                                                                                       parametros.QuinzenaInicial.DataInicial,
                                                                                                       parametros.QuinzenaFinal.DataFinal);
                    var custos = service.CalculaCustos(parametrosContrato, umidadesPorRomaneio);

                    repositorio.CustosDeArmazenagem.SalvaCustos(custos);

                    // Saving inside the loop persists each contract's costs before their Ids are
                    // collected for the audit entry.
                    repositorio.SubmitChanges();

                    ids.AddRange(custos.Select(c => c.Id));
                }

                // A single audit entry lists the cost ids from all contracts together.
                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CUSTOS DE ARMAZENAGEM",
                                                      "CÁLCULO",
                                                      ids.ToArray());

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Resultados
        /// <summary>
        /// Lists storage cost results matching the filter DTO posted as JSON and returns them
        /// serialized in Dados.
        /// </summary>
        public ApiResponseDTO ListaCustosDeArmazenagem(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var filtroDTO = JsonConvert.DeserializeObject<FiltroDeCustosDeArmazenagemDTO>(json);

                var resultado = new CustoDeArmazenagemReader().ListaCustos(filtroDTO);

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(resultado),
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Posts a technical-loss stock movement for each storage cost whose id is in the posted
        /// JSON array, checks the resulting balances and records audit entries for both the costs
        /// and the new movements.
        /// </summary>
        public ApiResponseDTO SalvaQuebrasTecnicas(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var ids = JsonConvert.DeserializeObject<List<int>>(json);

                var custos = repositorio.CustosDeArmazenagem.ListaCustos(ids);

                // Every requested id must resolve to a cost; for example three ids with only two
                // costs found aborts with this message.
                if (custos.Count != ids.Count)
                    throw new Exception("Falha ao recuperar os registros de custos de armazenagem!");

                repositorio.Associa(custos);

                // An empty id list passes the count check, since zero equals zero, and then First
                // throws here, so an empty request still ends in the failure response.
                var primeiroCusto = custos.First();

                // The current balance is read once, through a separate SaldoDeEstoqueRepository
                // instance, for the first cost's location and item, and that same balance is
                // handed to every cost.
                var saldo = new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(primeiroCusto.IdLocalDeArmazenagem, primeiroCusto.IdItemDeEstoque);

                var movimentos = new List<MovimentoDeEstoqueBO>();

                foreach (var custo in custos)
                {
                    var movimento = custo.GeraQuebraTecnica(saldo);

                    movimentos.Add(movimento);
                }

                repositorio.MovimentosDeEstoque.SalvaMovimentos(movimentos);

                repositorio.SubmitChanges();

                // Balances are validated after the movements are saved; a failure rolls back all
                // of them.
                repositorio.SaldosDeEstoque.Valida(movimentos);

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CUSTOS DE ARMAZENAGEM",
                                                      "LANÇAMENTO DE QUEBRAS TÉCNICAS",
                                                      ids.ToArray());

                // The new movements are logged under the stock ledger as well, using the ids they
                // received when saved.
                new TransacaoRealizadaService().Salva(sessionId,
                                                      "FICHA DE ESTOQUE",
                                                      "INCLUSÃO",
                                                      movimentos.Select(m => m.Id).ToArray());

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Transfers retained quantities for the selected storage costs out of the posted origin
        /// location. It saves the generated stock movements, checks balances, then posts and
        /// validates one accounting entry per entry-side movement, and records three audit entries.
        /// </summary>
        public ApiResponseDTO SalvaTransferenciaDeRetencoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var dto = JsonConvert.DeserializeObject<TransferenciaDeRetencaoDTO>(json);

                var custos = repositorio.CustosDeArmazenagem.ListaCustos(dto.IdsCustos);

                // All cost ids in the DTO must resolve; a mismatch in count aborts before anything
                // is written, and an empty list fails at First below.
                if (custos.Count != dto.IdsCustos.Count)
                    throw new Exception("Falha ao recuperar os registros de custos de armazenagem!");

                repositorio.Associa(custos);

                var primeiroCusto = custos.First();

                // A single balance, for the DTO's origin location and the first cost's item, is
                // shared by every cost's transfer.
                var saldo = repositorio.SaldosDeEstoque.ConsultaSaldoAtual(dto.LocalDeOrigem.Id, primeiroCusto.IdItemDeEstoque);

                var movimentos = new List<MovimentoDeEstoqueBO>();

                foreach (var custo in custos)
                {
                    // Each cost can yield several movements, and all are pooled for one save and
                    // one balance check.
                    var movimentosDoCusto = custo.GeraTransferenciaDeRetencao(saldo, dto);

                    movimentos.AddRange(movimentosDoCusto);
                }

                repositorio.MovimentosDeEstoque.SalvaMovimentos(movimentos);

                // Movements are saved before the entries are built, because each entry is derived
                // from a saved entry-side movement.
                repositorio.SubmitChanges();

                repositorio.SaldosDeEstoque.Valida(movimentos);

                var lancamentos = new List<LancamentoContabilBO>();

                foreach (var custo in custos)
                {
                    // Only entry movements that originated from this cost are posted to
                    // accounting; exit movements get no entry of their own.
                    var movimentosDeEntrada = movimentos.Where(m => m.IdOrigem == custo.Id && m.IsEntrada).ToList();

                    foreach (var movimentoDeEntrada in movimentosDeEntrada)
                    {
                        var lancamento = custo.ContabilizaTransferenciaDeRetencao(movimentoDeEntrada, dto);

                        lancamento.Repositorio = repositorio;

                        // Each entry is validated with the repositorio attached, and the first
                        // invalid one aborts the whole transfer.
                        lancamento.Valida();

                        lancamentos.Add(lancamento);
                    }
                }

                repositorio.LancamentosContabeis.Salva(lancamentos);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CUSTOS DE ARMAZENAGEM",
                                                      "TRANSFERÊNCIA DE RETENÇÃO",
                                                      dto.IdsCustos.ToArray());

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "FICHA DE ESTOQUE",
                                                      "INCLUSÃO",
                                                      movimentos.Select(m => m.Id).ToArray());

                // The audit records log the costs, the new movements and the new accounting
                // entries separately.
                new TransacaoRealizadaService().Salva(sessionId,
                                                      "LANÇAMENTOS CONTÁBEIS",
                                                      "INCLUSÃO",
                                                      lancamentos.Select(l => l.Id).ToArray());

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Reverses retention transfers for the cost ids posted as a JSON array, deleting both
        /// movement sides and the accounting entries.
        /// </summary>
        public ApiResponseDTO ExcluiTransferenciaDeRetencoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var ids = JsonConvert.DeserializeObject<List<int>>(json);

                // The ids are storage cost ids, matching the IdOrigem set on movements in
                // SalvaTransferenciaDeRetencoes, and both the entry and exit origin types are
                // removed.
                repositorio.MovimentosDeEstoque.ExcluiMovimentos("Retenção recepção entrada", ids);
                repositorio.MovimentosDeEstoque.ExcluiMovimentos("Retenção recepção saída", ids);

                // Only the entry origin type is removed from accounting, mirroring the save path,
                // which posts entries solely for entry-side movements.
                repositorio.LancamentosContabeis.Exclui("Retenção recepção entrada", ids);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CUSTOS DE ARMAZENAGEM",
                                                      "EXCLUSÃO DE TRANSFERÊNCIA DE RETENÇÃO",
                                                      ids.ToArray());

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Faturamento
        /// <summary>
        /// Sends the storage costs whose ids are posted as a JSON array to the billing queue and
        /// logs both the costs and the queue items created.
        /// </summary>
        public ApiResponseDTO EnviaCustosDeArmazenagemParaFaturamento(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var ids = JsonConvert.DeserializeObject<List<int>>(json);

                // The service performs the enqueue with the shared repositorio and returns the
                // billable items created, whose ids feed the second audit entry.
                var faturaveis = new CustoDeArmazenagemService(repositorio).EnviaParaFaturamento(ids);

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CUSTOS DE ARMAZENAGEM",
                                                      "ENVIO PARA FATURAMENTO",
                                                      ids.ToArray());

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "FILA DE FATURAMENTO",
                                                      "INCLUSÃO",
                                                      faturaveis.Select(f => f.Id).ToArray());

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Removes the storage costs whose ids are posted as a JSON array from the billing queue,
        /// logging the costs and the removed queue item ids.
        /// </summary>
        public ApiResponseDTO RemoveCustosDeArmazenagemDaFilaDeFaturamento(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var ids = JsonConvert.DeserializeObject<List<int>>(json);

                // Returns the ids of the queue items taken out, which are logged as EXCLUSÃO under
                // the billing queue.
                var idsDeFaturaveis = new CustoDeArmazenagemService(repositorio).RemoveDaFilaDeFaturamento(ids);

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CUSTOS DE ARMAZENAGEM",
                                                      "REMOÇÃO DA FILA DE FATURAMENTO",
                                                      ids.ToArray());

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "FILA DE FATURAMENTO",
                                                      "EXCLUSÃO",
                                                      idsDeFaturaveis.ToArray());

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion
        #endregion

        #region Contratos de Armazenagem
        /// <summary>
        /// Lists all storage contracts through the read-side reader, serialized into Dados.
        /// </summary>
        public ApiResponseDTO ListaContratosDeArmazenagem(string sessionId)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var contratos = new ContratoDeArmazenagemReader().ListaContratos();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(contratos),
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Returns one storage contract by id, turning a missing contract into a failure response
        /// instead of a null payload.
        /// </summary>
        public ApiResponseDTO ConsultaContratoDeArmazenagem(string sessionId, string idContrato)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);

                var contrato = new ContratoDeArmazenagemReader().ConsultaContrato(idContrato.ToInt());

                if (contrato is null)
                    throw new Exception("Contrato de armazenagem não encontrado!");

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(contrato),
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates or updates a storage contract, validates it and returns its Identificador.
        /// </summary>
        public ApiResponseDTO SalvaContratoDeArmazenagem(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var contratoDTO = JsonConvert.DeserializeObject<ContratoDeArmazenagemDTO>(json);

                var contrato = contratoDTO.Id == 0 ?
                    new ContratoDeArmazenagemBO() :
                    repositorio.ContratosDeArmazenagem.Consulta(contratoDTO.Id);

                if (contrato == null)
                    throw new Exception("Contrato de armazenagem não encontrado!");

                contrato.Repositorio = repositorio;

                contrato.Atualiza(contratoDTO);

                // Validation runs on the updated object before it is saved, so an invalid contract
                // never reaches SubmitChanges.
                contrato.Valida();

                repositorio.ContratosDeArmazenagem.Salva(contrato);

                repositorio.SubmitChanges();

                string operacao = contratoDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO";

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CONTRATOS DE ARMAZENAGEM",
                                                      operacao,
                                                      contrato.Id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(contrato.Identificador),
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Deletes the storage contract whose id is posted as a bare JSON integer, unless costs
        /// have already been calculated under it.
        /// </summary>
        public ApiResponseDTO ExcluiContratoDeArmazenagem(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);

            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();

                var repositorio = new Repositorio();

                var reader = new StreamReader(inputStream);

                string json = reader.ReadToEnd();

                var id = JsonConvert.DeserializeObject<int>(json);

                var contrato = repositorio.ContratosDeArmazenagem.Consulta(id);

                if (contrato == null)
                    throw new Exception("Contrato de armazenagem não encontrado!");

                // A contract with calculated costs cannot be deleted; the message names its
                // storage location, left blank if the location is not found, and asks for the
                // calculations to be removed first.
                if (repositorio.ContratosDeArmazenagem.ExistemCustosCalculados(contrato))
                {
                    var local = repositorio.LocaisDeArmazenagem.ConsultaLocal(contrato.IdLocalDeArmazenagem)?.Nome;

                    throw new Exception($"Exclusão não permitida: há custos calculados para o local {local} e produtos do contrato. Exclua os cálculos antes.");
                }

                repositorio.ContratosDeArmazenagem.Exclui(id);

                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CONTRATOS DE ARMAZENAGEM",
                                                      "EXCLUSÃO",
                                                      id);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion

        #region Custos Estimados de Produtos Agrícolas
        /// <summary>
        /// Lists estimated product costs for one agricultural year and harvest; the year id arrives
        /// as text and is converted with ToInt.
        /// </summary>
        public ApiResponseDTO ListaCustosEstimadosDeProdutosAgricolas(string sessionId, string idAnoAgricola, string safra)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var resultado = new CustosEstimadosDeProdutosAgricolasReader().ListaCustos(idAnoAgricola.ToInt(), safra);
                return new ApiResponseDTO()
                {
                    Dados = JsonConvert.SerializeObject(resultado),
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Updates the stored estimated costs for one year and harvest from a posted JSON list. It
        /// only changes existing rows and never creates new ones.
        /// </summary>
        public ApiResponseDTO SalvaCustosEstimadosDeProdutosAgricolas(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var reader = new StreamReader(inputStream);
                string json = reader.ReadToEnd();
                var custosDTO = JsonConvert.DeserializeObject<List<CustoEstimadoDeProdutoAgricolaDTO>>(json);
                // The year and harvest come from the first DTO alone; an empty list makes First
                // throw, which ends in the failure response.
                var custos = repositorio.CustosEstimadosDeProdutosAgricolas.ListaCustos(custosDTO.First().IdAnoAgricola, custosDTO.First().Safra);
                // Keys the stored costs by product id; two stored rows for the same product would
                // make ToDictionary throw ArgumentException.
                var custosPorIdProduto = custos.ToDictionary(c => c.IdProduto);
                repositorio.Associa(custos);
                foreach (var custoDTO in custosDTO)
                {
                    // Every posted product must already have a stored cost, and one unknown
                    // product aborts the whole update.
                    if (!custosPorIdProduto.ContainsKey(custoDTO.IdProduto))
                        throw new Exception("Custo unitário de produto não encontrado!");
                    var custo = custosPorIdProduto[custoDTO.IdProduto];
                    custo.Repositorio = repositorio;
                    custo.Atualiza(custoDTO);
                }
                // All stored costs for the year and harvest are saved, including any not present
                // in the posted list.
                repositorio.CustosEstimadosDeProdutosAgricolas.SalvaCustos(custos);
                repositorio.SubmitChanges();
                // The audit entry has no single object, so it logs id 0 and puts the formatted
                // year followed by " - " and the harvest in parametros.
                new TransacaoRealizadaService().Salva(sessionId,
                                                      "CUSTOS ESTIMADOS DE PRODUTOS AGRÍCOLAS",
                                                      "ALTERAÇÃO",
                                                      idObjeto:0,
                                                      parametros:custos.First().AnoAgricola.AnoFormatado + " - " + custos.First().Safra);
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO()
                {
                    IsSucesso = true,
                };
            }
            catch (Exception ex)
            {
                return new ApiResponseDTO()
                {
                    IsSucesso = false,
                    Mensagem = ex.Message,
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
        #endregion
    }
}
