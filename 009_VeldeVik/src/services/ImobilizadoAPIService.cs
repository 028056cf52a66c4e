/*
 * Every operation here follows one path: ValidateSession, then WorkingUnit.Init for the session,
 * then the body read with a StreamReader and parsed by Json.NET, then a Reader class for lookups
 * or a Repositorio for changes, and WorkingUnit.FinalizeWork in a finally block. Lookups run
 * without a transaction, while changes call StartTransaction, SubmitChanges on the Repositorio,
 * log the action through TransacaoRealizadaService and only then commit. Results go into Dados as
 * a string made by SerializeObject, so a client parses the response and then parses Dados again. A
 * rejected session never enters the try, so neither Init nor FinalizeWork runs for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Constants.Constants;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Imobilizado;
using Infra.TypeExtension;
using Newtonsoft.Json;

namespace VeldeVik.services
{
    /// <summary>
    /// The fixed assets' REST API: hand-entered maintenances, depreciations, the inventory and the
    /// items' depreciation settings, meter history and maintenance costs. Every operation checks
    /// the session before its try block, so a bad session throws to the caller; inside, any
    /// exception rolls the changes back and becomes IsSucesso false with its message. Changes are
    /// recorded in the audit log in the same transaction.
    /// </summary>
    public class ImobilizadoAPIService : IImobilizadoAPIService
    {
        public ApiResponseDTO ListaManutencoesDeAtivoFixo(string sessionId, Stream inputStream)
        {
            // Outside the try on purpose of the shared pattern: an invalid session propagates as
            // an exception instead of becoming an IsSucesso false answer.
            SessionController.ValidateSession(sessionId);
            try
            {
                // Init must come before the reader is created, since the readers and Repositorio
                // work inside the unit of work it opens for this session.
                WorkingUnit.Init(sessionId);
                // The whole body is read as text and parsed here; a body that is not valid JSON
                // for the filter throws and is answered as IsSucesso false.
                var filtro = JsonConvert.DeserializeObject<FiltroDeManutencoesDeAtivoFixoDTO>(new StreamReader(inputStream).ReadToEnd());
                var manutencoes = new ManutencaoDeAtivoFixoReader().ListaManutencoes(filtro);
                // Dados holds the list as a JSON string, not as a nested object, so the client
                // must parse it a second time.
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(manutencoes),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                // Runs after the return value is built, on success and on failure alike, closing
                // the unit of work opened by Init.
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ConsultaManutencaoDeAtivoFixo(string sessionId, string idManutencao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The ?? throw turns a missing maintenance into a readable message instead of
                // serializing null into Dados.
                var manutencao = new ManutencaoDeAtivoFixoReader().ConsultaManutencao(idManutencao.ToInt())
                                 ?? throw new Exception("Manutenção do ativo fixo não encontrada!");
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(manutencao),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Id 0 creates a maintenance; any other Id must exist.
        /// </summary>
        public ApiResponseDTO SalvaManutencaoDeAtivoFixo(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // Only the writing operations open a transaction; the lookups above and below run
                // without one and have nothing to roll back.
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var manutencaoDTO = JsonConvert.DeserializeObject<ManutencaoDeAtivoFixoDTO>(new StreamReader(inputStream).ReadToEnd());
                // The ?? binds tighter than ?:, so the throw guards only the lookup branch; Id 0
                // always gets a fresh ManutencaoDeAtivoFixoBO, while, say, Id 42 must be found or
                // the save stops here.
                var manutencao = manutencaoDTO.Id == 0 ? new ManutencaoDeAtivoFixoBO() : repositorio.ItensDoImobilizado.ConsultaManutencao(manutencaoDTO.Id)
                                 ?? throw new Exception("Manutenção do ativo fixo não encontrada!");
                // The business object gets the same Repositorio before Atualiza, so whatever it
                // consults while applying the DTO goes through this request's repository.
                manutencao.Repositorio = repositorio;
                manutencao.Atualiza(manutencaoDTO);
                repositorio.ItensDoImobilizado.SalvaManutencao(manutencao);
                // Changes are submitted before the audit entry so that both sit in the open
                // transaction and are committed together, or both undone if the audit call throws.
                repositorio.SubmitChanges();

                // The action is chosen from the Id that came in the body, so a new maintenance is
                // logged as INCLUSÃO even though manutencao.Id is read after SubmitChanges.
                new TransacaoRealizadaService().Salva(sessionId, Tela.ManutencoesDoAtivoFixo, manutencaoDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", manutencao.Id);

                WorkingUnit.CommitTransaction();

                // The answer carries the Identificador rather than the numeric Id.
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(manutencao.Identificador),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                // Undoes everything since StartTransaction, including maintenances already
                // submitted, before the error is turned into a response.
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The body is the list of ids; an unknown one deletes none.
        /// </summary>
        public ApiResponseDTO ExcluiManutencoesDeAtivoFixo(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // A body of [] deletes nothing but still submits and logs an EXCLUSÃO with an
                // empty list; a body of null yields a null list and the foreach throws, which
                // rolls back.
                var ids = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                foreach (int id in ids)
                    repositorio.ItensDoImobilizado.ExcluiManutencao(id);
                repositorio.SubmitChanges();

                // The audit records the ids exactly as sent, repeats included.
                new TransacaoRealizadaService().Salva(sessionId, Tela.ManutencoesDoAtivoFixo, "EXCLUSÃO", ids);

                WorkingUnit.CommitTransaction();

                // A successful delete returns no Dados.
                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                // Because deletes happen one by one inside one transaction, a failure on any id
                // rolls back the ones already done.
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ListaDepreciacoes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeDepreciacoesDTO>(new StreamReader(inputStream).ReadToEnd());
                // Same shape as the maintenance list: the filter from the body goes straight to
                // the reader and the list comes back serialized in Dados.
                var depreciacoes = new DepreciacaoReader().ListaDepreciacoes(filtro);
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(depreciacoes),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ListaItensDoImobilizadoProxy(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // Returns whatever ListaItensProxy builds, serialized as is; no filter is taken.
                var itens = new ItemDeImobilizadoReader().ListaItensProxy();
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(itens),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ListaItensDoInventario(string sessionId, string incluirAtivos, string incluirInativos, string incluirComponentes)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The three path segments are converted with ToBool and passed in order as
                // include-active, include-inactive and include-components.
                var itens = new ItemDeImobilizadoReader().ListaItens(incluirAtivos.ToBool(), incluirInativos.ToBool(), incluirComponentes.ToBool());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(itens),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The body is the item's id. An item with components, maintenances or depreciations is kept.
        /// </summary>
        public ApiResponseDTO ExcluiItemDoImobilizado(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The body must be a bare JSON integer; anything that does not parse as int throws
                // and is answered as IsSucesso false.
                int idItem = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                repositorio.ItensDoImobilizado.Exclui(idItem);
                repositorio.SubmitChanges();

                // Logged under the inventory screen with the single id.
                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "EXCLUSÃO", idItem);

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The same rate for every listed item; an unknown item changes none.
        /// </summary>
        public ApiResponseDTO SalvaTaxaDeValorResidual(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var alteracao = JsonConvert.DeserializeObject<AlteracaoDeTaxaDeValorResidualDTO>(new StreamReader(inputStream).ReadToEnd());
                // Both ends are allowed: 0 and 100 pass, -0.5 or 100.5 are rejected before any
                // item is read.
                if (alteracao.Taxa < 0 || alteracao.Taxa > 100)
                    throw new Exception("Taxa de valor residual deve estar entre 0 e 100!");
                var itens = repositorio.ItensDoImobilizado.Lista(alteracao.IdsItens);
                // Counting distinct ids keeps repeats from causing a false mismatch: for [3, 3, 7]
                // two items are expected, and if item 7 does not exist only one comes back and the
                // request fails.
                if (itens.Count != alteracao.IdsItens.Distinct().Count())
                    throw new Exception("Item do imobilizado não encontrado!");
                // Each found item gets the same rate and is saved; nothing reaches the database
                // until SubmitChanges below.
                foreach (var item in itens)
                {
                    item.TaxaDeValorResidual = alteracao.Taxa;
                    repositorio.ItensDoImobilizado.Salva(item);
                }
                repositorio.SubmitChanges();

                // Logs the ids of the items actually found, which after the count check are the
                // distinct ids sent.
                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "ALTERAÇÃO", itens.Select(i => i.Id));

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The same debit account (null too) for every listed item; an unknown item or account changes none.
        /// </summary>
        public ApiResponseDTO SalvaContaDebitoDepreciacao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var alteracao = JsonConvert.DeserializeObject<AlteracaoDeContaDeDepreciacaoDTO>(new StreamReader(inputStream).ReadToEnd());
                // A null IdConta skips the lookup and is written as is, clearing the debit account
                // on every listed item.
                if (alteracao.IdConta != null && repositorio.ContasContabeis.ConsultaConta(alteracao.IdConta.Value) == null)
                    throw new Exception("Conta contábil não encontrada!");
                var itens = repositorio.ItensDoImobilizado.Lista(alteracao.IdsItens);
                // Same distinct-count check as the residual rate: every distinct id must match an
                // item or nothing is changed.
                if (itens.Count != alteracao.IdsItens.Distinct().Count())
                    throw new Exception("Item do imobilizado não encontrado!");
                foreach (var item in itens)
                {
                    // Only the debit account is touched; the credit account is left as it was.
                    item.IdContaDebitoDepreciacao = alteracao.IdConta;
                    repositorio.ItensDoImobilizado.Salva(item);
                }
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "ALTERAÇÃO", itens.Select(i => i.Id));

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The same credit account (null too) for every listed item; an unknown item or account changes none.
        /// </summary>
        public ApiResponseDTO SalvaContaCreditoDepreciacao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var alteracao = JsonConvert.DeserializeObject<AlteracaoDeContaDeDepreciacaoDTO>(new StreamReader(inputStream).ReadToEnd());
                // A null IdConta skips the lookup and clears the credit account on every listed
                // item.
                if (alteracao.IdConta != null && repositorio.ContasContabeis.ConsultaConta(alteracao.IdConta.Value) == null)
                    throw new Exception("Conta contábil não encontrada!");
                var itens = repositorio.ItensDoImobilizado.Lista(alteracao.IdsItens);
                if (itens.Count != alteracao.IdsItens.Distinct().Count())
                    throw new Exception("Item do imobilizado não encontrado!");
                foreach (var item in itens)
                {
                    // Only the credit account is touched; the debit account is left as it was.
                    item.IdContaCreditoDepreciacao = alteracao.IdConta;
                    repositorio.ItensDoImobilizado.Salva(item);
                }
                repositorio.SubmitChanges();

                // One ALTERAÇÃO entry on the inventory screen covers all the changed items.
                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "ALTERAÇÃO", itens.Select(i => i.Id));

                WorkingUnit.CommitTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                WorkingUnit.RollbackTransaction();

                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The readings taken at the item's maintenances and its resets, by date.
        /// </summary>
        public ApiResponseDTO ConsultaHistoricoDeHorimetroOdometro(string sessionId, string idItemDeImobilizado)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The path segment is converted with ToInt and the history comes straight from the
                // maintenance reader.
                var historico = new ManutencaoDeAtivoFixoReader().ListaHistoricoDeHorimetroOdometro(idItemDeImobilizado.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(historico),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ApiResponseDTO ListaCustosDeManutencaoAnalitico(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtro = JsonConvert.DeserializeObject<FiltroDeManutencoesDeAtivoFixoDTO>(new StreamReader(inputStream).ReadToEnd());
                // Takes the same filter type as the maintenance list, so one filter from the
                // client can drive both the list and the analytic costs.
                var custos = new ManutencaoDeAtivoFixoReader().ListaCustosAnalitico(filtro);
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(custos),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The maintenances behind one line of the analytic costs: the item's, in the year and dates.
        /// </summary>
        public ApiResponseDTO ListaDetalhesDasManutencoesDoAtivoFixo(string sessionId,
                                                                    string idItemDeImobilizado,
                                                                    string idAnoAgricola,
                                                                    string dataInicial,
                                                                    string dataFinal)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                // No transaction is opened here: the detail is a lookup built from path segments
                // instead of a body.
                WorkingUnit.Init(sessionId);
                // Dates as yyyy-MM-dd (a path segment holds no slash); a zero year does not filter.
                var filtro = new FiltroDeManutencoesDeAtivoFixoDTO
                {
                    IdsItensDeImobilizado = new List<int> { idItemDeImobilizado.ToInt() },
                    IdAnoAgricola = idAnoAgricola.ToInt() == 0 ? (int?)null : idAnoAgricola.ToInt(),
                    DataInicial = dataInicial.ToDateTime(),
                    DataFinal = dataFinal.ToDateTime()
                };
                // Goes through the same ListaManutencoes as ListaManutencoesDeAtivoFixo, so each
                // detail row has the same shape as a row of the full list.
                var manutencoes = new ManutencaoDeAtivoFixoReader().ListaManutencoes(filtro);
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(manutencoes),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                return new ApiResponseDTO
                {
                    IsSucesso = false,
                    Mensagem = e.Message
                };
            }
            finally
            {
                // Closes the unit of work whether the filter parsed, the lookup failed or the
                // answer was built.
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
