/*
 * Exposes the packing-house module as service operations that each take a session id, do one unit
 * of work and answer with an ApiResponseDTO: JSON text in Dados plus IsSucesso true, or IsSucesso
 * false with the exception message in Mensagem. Queries go through dedicated Reader classes, while
 * writes load or create business objects through a per-call Repositorio, apply the request DTO,
 * and flush with SubmitChanges. Every operation validates the session, calls WorkingUnit.Init, and
 * calls WorkingUnit.FinalizeWork in a finally block; write operations add commit and, in many
 * cases, rollback calls around that. Pallet production posting is shared between saving one pallet
 * and reprocessing a whole order through processaProducaoDoPallet, which rebuilds a pallet's stock
 * movements and accounting entries in a fixed order.
 */
using System;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Packing;
using Infra.TypeExtension;
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;
using BusinessObjects.service;
using Domain.Estoques;
using System.Linq;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace VeldeVik.services
{
    /// <summary>
    /// Declares no fields. All per-call state lives in locals: the Repositorio or reader built
    /// inside the method, and whatever WorkingUnit.Init establishes for the session.
    /// </summary>
    public class PackingAPIService : IPackingAPIService
    {
        /// <summary>
        /// Read-only query. No transaction is started, and the list returned by the reader is
        /// serialized as-is into Dados.
        /// </summary>
        public ApiResponseDTO ListaPackingHouses(string sessionId)
        {
            // The session check sits before the try, so a failed validation leaves the method as
            // an exception instead of an ApiResponseDTO with IsSucesso false. Because the try was
            // never entered, FinalizeWork does not run for that case either.
            SessionController.ValidateSession(sessionId);
            try
            {
                // Init has to come before any reader or Repositorio is constructed. The
                // FinalizeWork call in the finally block is its counterpart and runs whether the
                // query succeeds or throws.
                WorkingUnit.Init(sessionId);
                var packingHouses = new PackingHouseReader().ListaPackingHouses();
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(packingHouses),
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                // Any exception from Init, the reader or serialization is caught here. The caller
                // receives only e.Message; the exception type and stack trace are not passed on.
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
        /// The packing id arrives as route text and is converted with ToInt. Any exception raised
        /// by the conversion or by the lookup comes back as Mensagem.
        /// </summary>
        public ApiResponseDTO ConsultaPackingHouse(string sessionId, string idPacking)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var packingHouse = new PackingHouseReader().ConsultaPacking(idPacking.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(packingHouse),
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
        /// Read-only listing that follows the same Init / read / serialize / FinalizeWork sequence
        /// as the packing-house queries.
        /// </summary>
        public ApiResponseDTO ListaEmbaladeiras(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var embaladeiras = new EmbaladeiraReader().ListaEmbaladeiras();
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(embaladeiras),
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
        /// Insert-or-update driven by the DTO's Id. An Id of 0 builds a fresh EmbaladeiraBO; any
        /// other value loads the stored one. For example, {"Id":7,...} loads record 7, and if that
        /// record is missing, the "não encontrada" exception below triggers the rollback in the
        /// catch.
        /// </summary>
        public ApiResponseDTO SalvaEmbaladeira(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The transaction is opened after Init and before any repository work, so
                // CommitTransaction on success or RollbackTransaction in the catch covers
                // everything done through repositorio.
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The whole request body is read as a string and deserialized. A body of literally
                // null gives a null DTO, and the Id access on the next line then throws a
                // NullReferenceException that is reported through Mensagem.
                var embaladeiraDTO = JsonConvert.DeserializeObject<EmbaladeiraDTO>(new StreamReader(inputStream).ReadToEnd());
                var embaladeiraBO = embaladeiraDTO.Id == 0 ? new EmbaladeiraBO() : repositorio.Embaladeiras.ConsultaEmbaladeira(embaladeiraDTO.Id);
                if (embaladeiraBO == null)
                    throw new Exception("Embaladeira não encontrada!");
                // Atualiza runs only after the BO has been resolved, so it applies to either the
                // new instance or the loaded one in the same way.
                embaladeiraBO.Atualiza(embaladeiraDTO);
                repositorio.Embaladeiras.SalvaEmbaladeira(embaladeiraBO);
                // Pending changes are flushed before CommitTransaction. Without this call the
                // commit would have nothing from this request to persist.
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true
                };
            }
            catch (Exception e)
            {
                // Rolls back whatever was submitted after StartTransaction, so a failure during
                // save leaves no partial update from this request.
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

        public ApiResponseDTO ConsultaEmbaladeira(string sessionId, string idEmbaladeira)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var embaladeira = new EmbaladeiraReader().ConsultaEmbaladeira(idEmbaladeira.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(embaladeira),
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
        /// Bulk delete. The body is a JSON array of ids, for example [3,5]. The method aborts if
        /// any id is missing or if any embaladeira still has boxes recorded on production pallets.
        /// </summary>
        public ApiResponseDTO ExcluiEmbaladeiras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var idsEmbaladeiras = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                // The number of loaded records is compared to the number of ids sent. If the
                // repository returns one row per distinct id, a list with a repeated id such as
                // [3,5,5] yields 2 rows against 3 ids and is rejected with the "não encontradas"
                // message.
                var embaladeirasBO = repositorio.Embaladeiras.ListaEmbaladeiras(idsEmbaladeiras);
                if (embaladeirasBO.Count != idsEmbaladeiras.Count)
                    throw new Exception("Embaladeiras não encontradas!");
                repositorio.Associa(embaladeirasBO);
                foreach (var idEmbaladeira in idsEmbaladeiras)
                {
                    // The usage check runs per id, right before that id's deletion. SubmitChanges
                    // is called inside the loop, so deletions for earlier ids have already been
                    // submitted when a later id fails the check and the loop stops.
                    var caixas = repositorio.PalletDaProducaoPacking.ListaCaixasDeEmbaladeira(idEmbaladeira);
                    if (caixas != null && caixas.Count > 0)
                        throw new Exception("Embaladeira(s) associada(s) a uma ordem de produção!");
                    repositorio.Embaladeiras.ExcluiEmbaladeira(idEmbaladeira);
                    repositorio.SubmitChanges();
                }
                // The audit record is written only after the loop finishes. It carries the screen
                // label, the action label and the full id list, so a request that throws part-way
                // through writes no audit entry.
                new TransacaoRealizadaService()
                    .Salva(sessionId, "CADASTRO DE EMBALADEIRAS", "EXCLUSÃO", idsEmbaladeiras);
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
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
        /// Read-only listing of production targets through MetaDeProducaoPackingReader.
        /// </summary>
        public ApiResponseDTO ListaMetasDeProducao(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var metas = new MetaDeProducaoPackingReader().ListaMetasDeProducao();
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(metas),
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
        /// Single-target lookup. The id is converted from route text with ToInt.
        /// </summary>
        public ApiResponseDTO ConsultaMetaDeProducao(string sessionId, string idMeta)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var meta = new MetaDeProducaoPackingReader().ConsultaMetaDeProducao(idMeta.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(meta),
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
        /// Same Id-0-means-new upsert as the embaladeira save. In addition,
        /// MetaDeProducaoPackingService shares this repositorio, so AjustaPeriodos works within the
        /// same unit of work as the save.
        /// </summary>
        public ApiResponseDTO SalvaMetaDeProducao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var service = new MetaDeProducaoPackingService(repositorio);
                var metaDTO = JsonConvert.DeserializeObject<MetaDeProducaoPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var metaBO = metaDTO.Id == 0 ? new MetaDeProducaoPackingBO() : repositorio.MetasDeProducaoPacking.ConsultaMeta(metaDTO.Id);
                if (metaBO == null)
                    throw new Exception("Meta de produção não encontrada!");
                metaBO.Atualiza(metaDTO);
                // AjustaPeriodos is called after Atualiza and before SalvaMeta. It therefore sees
                // the values just taken from the DTO, and whatever it changes is included in the
                // save that follows.
                service.AjustaPeriodos(metaBO);
                repositorio.MetasDeProducaoPacking.SalvaMeta(metaBO);
                repositorio.SubmitChanges();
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
        /// Bulk delete of production targets. It runs the same existence check by count as the
        /// embaladeira delete but has no usage check, and its catch rolls back the transaction
        /// opened here.
        /// </summary>
        public ApiResponseDTO ExcluiMetasDeProducao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var idsMetas = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                var metasBO = repositorio.MetasDeProducaoPacking.ListaMetas(idsMetas);
                if (metasBO.Count != idsMetas.Count)
                    throw new Exception("Metas de produção não encontradas!");
                repositorio.Associa(metasBO);
                // Each id is deleted and submitted in turn. The audit entry comes only after all
                // ids are processed, inside the same transaction.
                foreach (var idMeta in idsMetas)
                {
                    repositorio.MetasDeProducaoPacking.ExcluiMeta(idMeta);
                    repositorio.SubmitChanges();
                }
                new TransacaoRealizadaService()
                    .Salva(sessionId, "METAS DE PRODUÇÃO PACKING", "EXCLUSÃO", idsMetas);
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
        /// The body is a BasicPeriodoDTO. Its DataInicial and DataFinal are passed to the reader
        /// unchanged; any further filtering or validation of the range is left to the reader.
        /// </summary>
        public ApiResponseDTO ListaMetasDeEmbaladeiras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var periodo = JsonConvert.DeserializeObject<BasicPeriodoDTO>(new StreamReader(inputStream).ReadToEnd());
                var metasDeEmbaladeira = new MetaDeEmbaladeiraReader().ListaMetas(periodo.DataInicial, periodo.DataFinal);
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(metasDeEmbaladeira),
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
        /// Single embaladeira-target lookup by id converted with ToInt.
        /// </summary>
        public ApiResponseDTO ConsultaMetaDeEmbaladeira(string sessionId, string idMeta)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var neta = new MetaDeEmbaladeiraReader().ConsultaMeta(idMeta.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(neta),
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
        /// All the work is delegated to MetaDeEmbaladeiraService.Lanca, which receives the shared
        /// repositorio. This method issues no SubmitChanges of its own between Lanca and
        /// CommitTransaction.
        /// </summary>
        public ApiResponseDTO LancaMetasDeEmbaladeiras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var lancamentoDTO = JsonConvert.DeserializeObject<LancamentoDeMetasDeEmbaladeirasDTO>(new StreamReader(inputStream).ReadToEnd());
                new MetaDeEmbaladeiraService(repositorio).Lanca(lancamentoDTO);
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
        /// Deletes embaladeira-specific targets by id list. The ids go straight to ExcluiMetas with
        /// no count comparison, so ids not found are not reported. The changes are submitted and an
        /// audit entry is written before commit.
        /// </summary>
        public ApiResponseDTO ExcluiMetasDeEmbaladeiras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var idsMetas = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                repositorio.MetasDeEmbaladeiras.ExcluiMetas(idsMetas);
                repositorio.SubmitChanges();
                new TransacaoRealizadaService()
                    .Salva(sessionId, "METAS DE PRODUÇÃO DAS EMBALADEIRAS - ESPECÍFICAS", "EXCLUSÃO", idsMetas);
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
        /// Upserts a production order and returns its Identificador. Repositorio is assigned before
        /// Atualiza, so Atualiza runs with the request's repository available on the BO.
        /// </summary>
        public ApiResponseDTO SalvaOrdemDeProducao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var ordemDTO = JsonConvert.DeserializeObject<OrdemDeProducaoPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var ordemBO = ordemDTO.Id == 0 ? new OrdemDeProducaoPackingBO() : repositorio.OrdemDeProducaoPacking.ConsultaOrdem(ordemDTO.Id);
                if (ordemBO == null)
                    throw new Exception("Ordem não encontrada!");
                ordemBO.Repositorio = repositorio;
                ordemBO.Atualiza(ordemDTO);
                repositorio.OrdemDeProducaoPacking.SalvaOrdem(ordemBO);
                repositorio.SubmitChanges();
                // Identificador is read after SubmitChanges. For a new order, it is therefore
                // taken once the insert has been flushed.
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(ordemBO.Identificador)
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
        /// Returns the order tree built by OrdensDeProducaoPackingReader.ListaArvore, serialized
        /// unchanged.
        /// </summary>
        public ApiResponseDTO ListaArvoreDeOrdensDeProducaoPacking(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var arvore = new OrdensDeProducaoPackingReader().ListaArvore();
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(arvore),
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
        /// Orders filtered by packing house only. The two methods below narrow the same reader call
        /// by year, and then by year plus month.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeProducaoPacking(string sessionId, string idPacking)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ordens = new OrdensDeProducaoPackingReader().ListaOrdens(idPacking.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ordens),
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
        /// Same reader as above with a year filter added. Both route values are converted with
        /// ToInt before the call.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeProducaoAno(string sessionId, string idPacking, string ano)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ordens = new OrdensDeProducaoPackingReader().ListaOrdens(idPacking.ToInt(), ano.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ordens),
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
        /// Narrowest order filter: packing house, year and month, each converted from text with
        /// ToInt.
        /// </summary>
        public ApiResponseDTO ListaOrdensDeProducaoMes(string sessionId, string idPacking, string ano, string mes)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ordens = new OrdensDeProducaoPackingReader().ListaOrdens(idPacking.ToInt(), ano.ToInt(), mes.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ordens),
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
        /// Uses OrdemDeProducaoPackingReader (singular), a different reader from the plural one
        /// used by the listing methods above.
        /// </summary>
        public ApiResponseDTO ConsultaOrdemDeProducao(string sessionId, string idOrdem)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ordemDeProducaoDTO = new OrdemDeProducaoPackingReader().ConsultaOrdem(idOrdem.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ordemDeProducaoDTO),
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
        /// Deletes orders in bulk. The count check and Associa call match the other bulk deletes,
        /// but here a single ExcluiOrdens call receives the whole id list, followed by one
        /// SubmitChanges. There is no per-order usage check and no audit entry.
        /// </summary>
        public ApiResponseDTO ExcluiOrdensDeProducao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var idsOrdens = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                var ordensBO = repositorio.OrdemDeProducaoPacking.ListaOrdens(idsOrdens);
                if (ordensBO.Count != idsOrdens.Count)
                    throw new Exception("Ordens de produção não encontradas!");
                repositorio.Associa(ordensBO);
                repositorio.OrdemDeProducaoPacking.ExcluiOrdens(idsOrdens);
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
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
        /// Records a raw-material entry and its side effects in three flushed stages inside one
        /// transaction: the entry itself, then the stock movement generated from it, then the
        /// accounting entry generated from that movement.
        /// </summary>
        public ApiResponseDTO SalvaEntrada(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var entradaDTO = JsonConvert.DeserializeObject<EntradaDeMateriaPrimaPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var entradaBO = entradaDTO.Id == 0 ? new EntradaDeMateriaPrimaPackingBO() : repositorio.EntradaDeMateriaPrimaPacking.ConsultaEntrada(entradaDTO.Id);
                if (entradaBO == null)
                    throw new Exception("Entrada de matéria prima não encontrada!");
                // Repositorio is attached before Atualiza and before GeraMovimentoDeEstoque and
                // ContabilizaEntradaEmEstoque are called, so those BO methods run with the
                // request's repository set.
                entradaBO.Repositorio = repositorio;
                entradaBO.Atualiza(entradaDTO);
                repositorio.EntradaDeMateriaPrimaPacking.SalvaEntrada(entradaBO);
                // The entry is flushed before the movement is generated, so GeraMovimentoDeEstoque
                // works on the saved entry.
                repositorio.SubmitChanges();
                var movimentoBO = entradaBO.GeraMovimentoDeEstoque();
                repositorio.MovimentosDeEstoque.SalvaMovimento(movimentoBO);
                repositorio.SubmitChanges();
                // The accounting entry is built from movimentoBO, the movement just saved, which
                // ties the entry's value to the stock movement. If either stage throws, the catch
                // rolls back all three.
                var lancamentoBO = entradaBO.ContabilizaEntradaEmEstoque(movimentoBO);
                repositorio.LancamentosContabeis.Salva(lancamentoBO);
                repositorio.SubmitChanges();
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
        /// Deletes a raw-material entry by undoing its effects in reverse order of SalvaEntrada:
        /// stock movements first, then the accounting entry (and its IRPF entries when they apply),
        /// then the entry row, and finally an audit record. The body is a bare JSON integer, for
        /// example 42.
        /// </summary>
        public ApiResponseDTO ExcluiEntrada(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var idEntrada = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var entradaBO = repositorio.EntradaDeMateriaPrimaPacking.ConsultaEntrada(idEntrada);
                if (entradaBO == null)
                    throw new Exception("Entrada de matéria prima não encontrada!");
                entradaBO.Repositorio = repositorio;
                // Movements are looked up by origin label plus entry id. The list is taken before
                // deletion so that SaldosDeEstoque.Valida can later receive the removed movements.
                var movimentos = repositorio.MovimentosDeEstoque.ListaMovimentos("Matéria prima packing", idEntrada);
                if (movimentos.Any())
                {
                    // Deletion is flushed before Valida runs, so the balance check works on stock
                    // as it stands without these movements. If Valida throws, the catch rolls back
                    // the whole delete.
                    repositorio.MovimentosDeEstoque.ExcluiMovimentos("Matéria prima packing", idEntrada);
                    repositorio.SubmitChanges();
                    repositorio.SaldosDeEstoque.Valida(movimentos);
                }
                // The accounting entry is found by a different origin label from the one used for
                // the stock movements. It may be absent, in which case this block is skipped.
                var lancamentoBO = repositorio.LancamentosContabeis.Consulta("Entrada de matéria prima packing", idEntrada);
                if (lancamentoBO != null)
                {
                    lancamentoBO.Repositorio = repositorio;
                    // ValidaAnoAgricola runs before Exclui, so an exception here leaves the
                    // accounting entry and everything after it untouched, and the transaction is
                    // rolled back.
                    lancamentoBO.ValidaAnoAgricola();
                    repositorio.LancamentosContabeis.Exclui(lancamentoBO.Id);
                    // IRPF entries derived from this accounting entry are removed only when IRPF
                    // is enabled and DataReferencia is strictly after DataDeEncerramentoIrpf. A
                    // DataReferencia equal to the closing date does not qualify, because the
                    // comparison is strict.
                    if (repositorio.ParametrosDeSistema.IsIrpfAtivado
                        && lancamentoBO.DataReferencia > repositorio.ParametrosDeSistema.DataDeEncerramentoIrpf)
                    {
                        repositorio.LancamentosIRPF.ExcluiLancamentoDaOrigem(lancamentoBO.Id);
                    }
                }
                // Flushes the accounting deletions before the entry row is removed, so the entry
                // is deleted only after its movements and accounting entry have been submitted.
                repositorio.SubmitChanges();
                repositorio.EntradaDeMateriaPrimaPacking.ExcluiEntrada(idEntrada);
                repositorio.SubmitChanges();
                new TransacaoRealizadaService()
                    .Salva(sessionId, "ORDEM DE PRODUÇÃO PACKING", "EXCLUSÃO", idEntrada);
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
        /// Upserts a technical sheet and returns its Identificador. The structure is the same as
        /// the order save: Id 0 means new, Repositorio is set before Atualiza, and the result is
        /// read after SubmitChanges.
        /// </summary>
        public ApiResponseDTO SalvaFichaTecnica(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var fichaDTO = JsonConvert.DeserializeObject<FichaTecnicaPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var fichaBO = fichaDTO.Id == 0 ? new FichaTecnicaPackingBO() : repositorio.FichasTecnicasPacking.ConsultaFicha(fichaDTO.Id);
                if (fichaBO == null)
                    throw new Exception("Ficha técnica não encontrada!");
                fichaBO.Repositorio = repositorio;
                fichaBO.Atualiza(fichaDTO);
                repositorio.FichasTecnicasPacking.SalvaFicha(fichaBO);
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(fichaBO.Identificador)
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
        /// Read-only listing of technical sheets.
        /// </summary>
        public ApiResponseDTO ListaFichasTecnicas(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var fichas = new FichaTecnicaPackingReader().ListaFichasTecnicas();
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(fichas),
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
        /// Technical sheets for one product. The product id is converted with ToInt.
        /// </summary>
        public ApiResponseDTO ListaFichasTecnicasPeloProduto(string sessionId, string idProduto)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var fichas = new FichaTecnicaPackingReader().ListaFichasTecnicasPeloProduto(idProduto.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(fichas),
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
        /// Technical sheets linked to one production order, by order id converted with ToInt.
        /// </summary>
        public ApiResponseDTO ListaFichasTecnicasDaOrdem(string sessionId, string idOrdem)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var fichas = new FichaTecnicaPackingReader().ListaFichasTecnicasDaOrdem(idOrdem.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(fichas),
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
        /// Single sheet lookup by numeric id.
        /// </summary>
        public ApiResponseDTO ConsultaFichaTecnica(string sessionId, string idFicha)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ficha = new FichaTecnicaPackingReader().ConsultaFichaTecnica(idFicha.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ficha),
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
        /// Looks up a sheet by its description. Unlike the id lookups, the text is passed through
        /// unchanged, with no conversion.
        /// </summary>
        public ApiResponseDTO ConsultaFichaTecnicaPelaDescricao(string sessionId, string descricao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ficha = new FichaTecnicaPackingReader().ConsultaFichaTecnicaPelaDescricao(descricao);
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ficha),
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
        /// Bulk delete of technical sheets. Any sheet referenced by a production order stops the
        /// request, and sheets processed earlier in the loop have already been submitted by then.
        /// </summary>
        public ApiResponseDTO ExcluiFichasTecnicas(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var idsFichas = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                var fichasBO = repositorio.FichasTecnicasPacking.ListaFichas(idsFichas);
                if (fichasBO.Count != idsFichas.Count)
                    throw new Exception("Fichas técnicas não encontradas!");
                repositorio.Associa(fichasBO);
                foreach (var idFicha in idsFichas)
                {
                    // The usage check asks OrdemDeProducaoPacking for orders using this sheet.
                    // Both a null result and an empty list allow the deletion.
                    var ordens = repositorio.OrdemDeProducaoPacking.OrdensDeFicha(idFicha);
                    if (ordens != null && ordens.Count > 0)
                        throw new Exception("Não é possível excluir fichas técnicas já utilizadas em ordens de produção!");
                    repositorio.FichasTecnicasPacking.ExcluiFicha(idFicha);
                    repositorio.SubmitChanges();
                }
                new TransacaoRealizadaService()
                    .Salva(sessionId, "CADASTRO DE FICHAS TÉCNICAS", "EXCLUSÃO", idsFichas);
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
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
        /// Saves pallet headers in batch and hands out consecutive pallet numbers. The body is a
        /// JSON array of pallet DTOs, and the response lists one IdentificadorDTO per pallet, in
        /// input order, with the number in Dados.
        /// </summary>
        public ApiResponseDTO SalvaPalletsDaProducao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var palletsDTO = JsonConvert.DeserializeObject<List<PalletDaProducaoPackingDTO>>(new StreamReader(inputStream).ReadToEnd());
                // The starting number comes from the packing house of the first DTO only, and it
                // numbers all pallets in the batch. An empty array makes First() throw
                // InvalidOperationException, which is returned through Mensagem.
                var numeroDoPallet = new PalletDaProducaoPackingReader().ConsultaNumeroDoUltimoPallet(palletsDTO.First().IdPackingHouse);
                var identificadores = new List<IdentificadorDTO>();
                foreach (var palletDTO in palletsDTO)
                {
                    // Each pallet resolves the same way as the other upserts: Id 0 builds a new
                    // one, otherwise it is loaded, and a missing pallet aborts the batch with "não
                    // encontrado".
                    var palletBO = palletDTO.Id == 0 ? new PalletDaProducaoPackingBO() : repositorio.PalletDaProducaoPacking.ConsultaPalletDaProducao(palletDTO.Id);
                    if (palletBO == null)
                        throw new Exception("Pallet da produção não encontrado!");
                    palletBO.Repositorio = repositorio;
                    palletBO.Atualiza(palletDTO);
                    // The number is assigned after Atualiza, so the sequence value overrides
                    // anything the DTO carried. It is applied to loaded pallets as well as new
                    // ones. Example: if the last number is 41, three pallets receive 42, 43 and
                    // 44.
                    palletBO.NumeroDoPallet = ++numeroDoPallet;
                    repositorio.PalletDaProducaoPacking.SalvaPalletDaProducaoCabecalho(palletBO);
                    var identificador = palletBO.Identificador;
                    identificador.Dados = palletBO.NumeroDoPallet.ToString();
                    identificadores.Add(identificador);
                }
                // A single SubmitChanges flushes all headers after the loop. An exception during
                // the loop therefore means none of this batch's headers are submitted.
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(identificadores)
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
        /// Saves one pallet with its box details and then reposts its production through
        /// processaProducaoDoPallet, all inside one transaction.
        /// </summary>
        public ApiResponseDTO SalvaPalletDaProducao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var palletDTO = JsonConvert.DeserializeObject<PalletDaProducaoPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var palletBO = palletDTO.Id == 0 ? new PalletDaProducaoPackingBO() : repositorio.PalletDaProducaoPacking.ConsultaPalletDaProducao(palletDTO.Id);
                if (palletBO == null)
                    throw new Exception("Pallet da produção não encontrado!");
                palletBO.Repositorio = repositorio;
                var idsCaixas = palletDTO.CaixasDetalhadas.Select(c => c.Id).ToList();
                // Boxes from the request that are already stored against a different pallet are
                // treated as duplicates. Example: saving pallet 8 with boxes 10, 11 and 12, while
                // box 11 belongs to pallet 5, gives idsCaixasDuplicados = [11].
                var idsCaixasDuplicados = repositorio.PalletDaProducaoPacking.ListaCaixas(idsCaixas).Where(c => c.IdPalletDaProducao != palletBO.Id).Select(c => c.Id).ToList();
                if (idsCaixasDuplicados.Any())
                {
                    // On duplicates the transaction is rolled back here and the method returns
                    // without saving. The response carries IsSucesso true and an IdentificadorDTO
                    // whose Dados holds the comma-separated ids, for example "11", so callers must
                    // inspect Dados to tell this case apart from a normal save.
                    WorkingUnit.RollbackTransaction();
                    var erro = new IdentificadorDTO
                    {
                        Dados = idsCaixasDuplicados.ToSeparatedString(",")
                    };
                    return new ApiResponseDTO
                    {
                        IsSucesso = true,
                        Dados = JsonConvert.SerializeObject(erro)
                    };
                }
                // Box count and volume are derived from the detailed box list: Volume =
                // PesoDaFichaTecnica × box count. For example, 60 boxes at 8.5 gives 510. Atualiza
                // runs after these assignments, so anything it sets on the same fields takes
                // precedence.
                palletBO.Caixas = palletDTO.CaixasDetalhadas.Count;
                palletBO.Volume = palletDTO.PesoDaFichaTecnica * palletDTO.CaixasDetalhadas.Count;
                palletBO.Atualiza(palletDTO);
                repositorio.PalletDaProducaoPacking.SalvaPalletDaProducaoDetalhado(palletBO);
                repositorio.SubmitChanges();
                // The order is loaded from the pallet's IdOrdemDeProducao with no null check. A
                // missing order makes the Repositorio assignment throw, which is handled by the
                // catch and its rollback.
                var ordemBO = repositorio.OrdemDeProducaoPacking.ConsultaOrdem(palletBO.IdOrdemDeProducao);
                ordemBO.Repositorio = repositorio;
                processaProducaoDoPallet(repositorio, ordemBO, palletBO);
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(palletBO.Identificador)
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
        /// Lists the pallets of one production order.
        /// </summary>
        public ApiResponseDTO ListaPalletsDaProducao(string sessionId, string idOrdem)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var pallets = new PalletDaProducaoPackingReader().ListaPalletsDaProducao(idOrdem.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(pallets),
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
        /// Single pallet lookup by id converted with ToInt.
        /// </summary>
        public ApiResponseDTO ConsultaPalletDaProducao(string sessionId, string idPallet)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var pallet = new PalletDaProducaoPackingReader().ConsultaPalletDaProducao(idPallet.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(pallet),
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
        /// Reserves a batch of new box ids through the repository rather than a reader. The
        /// requested count is parsed with ToInt, and the ids come back serialized in Dados.
        /// </summary>
        public ApiResponseDTO GeraIdsDeNovasCaixas(string sessionId, string numeroDeIds)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ids = new Repositorio().PalletDaProducaoPacking.GeraIdsDeNovasCaixas(numeroDeIds.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ids),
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
        /// Empties pallets without deleting them. Each pallet's counts are zeroed, its detail list
        /// cleared and its header saved, and its boxes, stock movements and accounting entries (all
        /// keyed by the "Pallet de produção packing" origin and the pallet id) are removed.
        /// </summary>
        public ApiResponseDTO RemoveCaixasDosPallets(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var idsPallets = JsonConvert.DeserializeObject<List<int>>(new StreamReader(inputStream).ReadToEnd());
                var palletsBO = repositorio.PalletDaProducaoPacking.ListaPalletsDaProducao(idsPallets);
                // The same count-based existence check as the other bulk operations. One missing
                // pallet rejects the whole request before any change is made.
                if (palletsBO.Count != idsPallets.Count)
                    throw new Exception("Um ou mais pallets não foram encontrados!");
                repositorio.Associa(palletsBO);
                foreach (var palletBO in palletsBO)
                {
                    palletBO.Caixas = 0;
                    palletBO.Volume = 0.0M;
                    palletBO.CaixasDetalhadas.Clear();
                    repositorio.PalletDaProducaoPacking.SalvaPalletDaProducaoCabecalho(palletBO);
                    repositorio.PalletDaProducaoPacking.ExcluiCaixasDoPallet(palletBO.Id);
                    repositorio.MovimentosDeEstoque.ExcluiMovimentos("Pallet de produção packing", palletBO.Id);
                    repositorio.LancamentosContabeis.Exclui("Pallet de produção packing", palletBO.Id);
                }
                // Unlike DeletaPalletsDaProducao, every change for every pallet is flushed by a
                // single SubmitChanges after the loop.
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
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
        /// Deletes pallets entirely. For each pallet, its boxes, stock movements and accounting
        /// entries are removed and submitted one step at a time, and the pallet row is deleted
        /// last. Only the Id of each DTO in the body is used.
        /// </summary>
        public ApiResponseDTO DeletaPalletsDaProducao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var palletsDTO = JsonConvert.DeserializeObject<List<PalletDaProducaoPackingDTO>>(new StreamReader(inputStream).ReadToEnd());
                foreach (var palletDTO in palletsDTO)
                {
                    var palletBO = repositorio.PalletDaProducaoPacking.ConsultaPalletDaProducao(palletDTO.Id);
                    if (palletBO == null)
                        throw new Exception("Pallet da produção não encontrado!");
                    palletBO.Repositorio = repositorio;
                    // Dependent rows are removed and flushed before ExcluiPalletDaProducao, so the
                    // pallet row is deleted only after its boxes, movements and entries have been
                    // submitted.
                    repositorio.PalletDaProducaoPacking.ExcluiCaixasDoPallet(palletBO.Id);
                    repositorio.SubmitChanges();
                    repositorio.MovimentosDeEstoque.ExcluiMovimentos("Pallet de produção packing", palletBO.Id);
                    repositorio.SubmitChanges(); 
                    repositorio.LancamentosContabeis.Exclui("Pallet de produção packing", palletBO.Id);
                    repositorio.SubmitChanges();
                    repositorio.PalletDaProducaoPacking.ExcluiPalletDaProducao(palletBO.Id);
                    repositorio.SubmitChanges();
                }
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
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
        /// Reposts production for every pallet of an order that has boxes. The body is a bare JSON
        /// order id. One failing pallet rolls back the whole batch, and on success Dados holds the
        /// number of pallets processed.
        /// </summary>
        public ApiResponseDTO ReprocessaPalletsDaOrdem(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                var idOrdem = JsonConvert.DeserializeObject<int>(new StreamReader(inputStream).ReadToEnd());
                var ordemBO = repositorio.OrdemDeProducaoPacking.ConsultaOrdem(idOrdem);
                if (ordemBO == null)
                    throw new Exception($"Ordem de produção {idOrdem} não encontrada!");
                ordemBO.Repositorio = repositorio;
                // Only pallets returned by ListaPalletsDaOrdemComCaixas are reprocessed. Each one
                // gets the shared repositorio attached before posting.
                var palletsBO = repositorio.PalletDaProducaoPacking.ListaPalletsDaOrdemComCaixas(idOrdem);
                foreach (var palletBO in palletsBO)
                {
                    palletBO.Repositorio = repositorio;
                    try
                    {
                        processaProducaoDoPallet(repositorio, ordemBO, palletBO);
                    }
                    catch (Exception e)
                    {
                        // The inner exception is rethrown with the pallet number prefixed, for
                        // example "Pallet 17: <message>", so the Mensagem returned by the outer
                        // catch identifies which pallet failed.
                        throw new Exception($"Pallet {palletBO.NumeroDoPallet}: {e.Message}");
                    }
                }
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(palletsBO.Count)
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
        /// Rebuilds one pallet's production postings. It first deletes the pallet's existing stock
        /// movements and accounting entries by origin label and pallet id, so running it again for
        /// the same pallet replaces those postings rather than adding to them. It then posts
        /// raw-material consumption, packaging consumption, the finished product and the accounting
        /// entries, in that order.
        /// </summary>
        private void processaProducaoDoPallet(Repositorio repositorio, OrdemDeProducaoPackingBO ordemBO, PalletDaProducaoPackingBO pallet)
        {
            repositorio.MovimentosDeEstoque.ExcluiMovimentos("Pallet de produção packing", pallet.Id);
            repositorio.SubmitChanges();
            repositorio.LancamentosContabeis.Exclui("Pallet de produção packing", pallet.Id);
            repositorio.SubmitChanges();
            // Raw-material consumption is saved and flushed before SaldosDeEstoque.Valida receives
            // it, so the balance check is made against stock that already includes this movement.
            // If Valida throws, the caller's catch takes over.
            var movimentoDeMateriaPrima = ordemBO.BaixaEstoqueDeMateriaPrima(pallet);
            repositorio.MovimentosDeEstoque.SalvaMovimento(movimentoDeMateriaPrima);
            repositorio.SubmitChanges();
            repositorio.SaldosDeEstoque.Valida(movimentoDeMateriaPrima);
            // Packaging consumption follows the same save, flush and validate pattern, using the
            // plural SalvaMovimentos for the collection that BaixaEstoqueDeEmbalagens returns.
            var movimentoDeEmbalagens = ordemBO.BaixaEstoqueDeEmbalagens(pallet);
            repositorio.MovimentosDeEstoque.SalvaMovimentos(movimentoDeEmbalagens);
            repositorio.SubmitChanges();
            repositorio.SaldosDeEstoque.Valida(movimentoDeEmbalagens);
            // The finished product's value is computed from both consumption movements, so it can
            // only be derived after both have been generated and saved.
            var valorDoElaborado = ordemBO.CalculaValorDoProdutoElaborado(movimentoDeMateriaPrima, movimentoDeEmbalagens);
            var movimentoDeElaborado = ordemBO.GeraEstoqueDeProdutoElaborado(pallet, valorDoElaborado);
            repositorio.MovimentosDeEstoque.SalvaMovimento(movimentoDeElaborado);
            repositorio.SubmitChanges();
            // ContabilizaProducao receives all three movements, so the accounting entries are
            // built last, once every stock movement for the pallet exists.
            var lancamentos = ordemBO.ContabilizaProducao(pallet, movimentoDeElaborado, movimentoDeMateriaPrima, movimentoDeEmbalagens);
            repositorio.LancamentosContabeis.Salva(lancamentos);
            repositorio.SubmitChanges();
        }

        /// <summary>
        /// Upserts a shipment and returns its Identificador. The structure matches the order and
        /// technical-sheet saves: Repositorio is set before Atualiza, and the identifier is read
        /// after SubmitChanges.
        /// </summary>
        public ApiResponseDTO SalvaExpedicao(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var expedicaoDTO = JsonConvert.DeserializeObject<ExpedicaoPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var expedicaoBO = expedicaoDTO.Id == 0 ? new ExpedicaoPackingBO() : repositorio.ExpedicaoPacking.ConsultaExpedicao(expedicaoDTO.Id);
                if (expedicaoBO == null)
                    throw new Exception("Expedição não encontrada!");
                expedicaoBO.Repositorio = repositorio;
                expedicaoBO.Atualiza(expedicaoDTO);
                repositorio.ExpedicaoPacking.SalvaExpedicao(expedicaoBO);
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(expedicaoBO.Identificador)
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
        /// Shipment lookup by id converted with ToInt.
        /// </summary>
        public ApiResponseDTO ConsultaExpedicao(string sessionId, string idExpedicao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var expedicao = new ExpedicaoPackingReader().ConsultaExpedicao(idExpedicao.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(expedicao),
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
        /// Fetches the grape remittance note for a shipment. The shipment id, not a note id, is
        /// passed to NotaDeRemessaDeUvaReader.ConsultaNota.
        /// </summary>
        public ApiResponseDTO ConsultaNotaDeRemessaDeUva(string sessionId, string idExpedicao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var notaDeRemessa = new NotaDeRemessaDeUvaReader().ConsultaNota(idExpedicao.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(notaDeRemessa),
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
        /// Saves a list of delivery confirmations. After each confirmation is submitted, its pallet
        /// header records that confirmation as the latest event, along with its date and time.
        /// </summary>
        public ApiResponseDTO SalvaConfirmacoesDeEntrega(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var confirmacoesDTO = JsonConvert.DeserializeObject<List<ConfirmacaoDeEntregaPackingDTO>>(new StreamReader(inputStream).ReadToEnd());
                foreach (var confirmacaoDTO in confirmacoesDTO)
                {
                    var confirmacaoBO = confirmacaoDTO.Id == 0 ? new ConfirmacaoDeEntregaPackingBO() : repositorio.ConfirmacaoDeEntregaPacking.ConsultaConfirmacaoDeEntrega(confirmacaoDTO.Id);
                    if (confirmacaoBO == null)
                        throw new Exception("Confirmação de entrega não encontrada!");
                    confirmacaoBO.Repositorio = repositorio;
                    confirmacaoBO.Atualiza(confirmacaoDTO);
                    repositorio.ConfirmacaoDeEntregaPacking.SalvaConfirmacaoDeEntrega(confirmacaoBO);
                    repositorio.SubmitChanges();
                    // The pallet is loaded by the confirmation's IdPalletDaProducao with no null
                    // check. The header update follows the confirmation's SubmitChanges, so
                    // IdUltimoEvento is read from the confirmation after its flush. When two
                    // confirmations in one request target the same pallet, the one later in the
                    // list is written last.
                    var palletBO = repositorio.PalletDaProducaoPacking.ConsultaPalletDaProducao(confirmacaoBO.IdPalletDaProducao);
                    palletBO.IdUltimoEvento = confirmacaoBO.Id;
                    palletBO.DataDaConfirmacao = confirmacaoBO.DataEHora;
                    repositorio.PalletDaProducaoPacking.SalvaPalletDaProducaoCabecalho(palletBO);
                    repositorio.SubmitChanges();
                }
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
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
        /// Lists delivery confirmations for a production order.
        /// </summary>
        public ApiResponseDTO ListaConfirmacoesDeEntrega(string sessionId, string idOrdem)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var confirmacoes = new ConfirmacaoDeEntregaPackingReader().ListaConfirmacoesDeEntrega(idOrdem.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(confirmacoes),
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
        /// Upserts a raw-material discard and returns its Identificador, following the same Id-0
        /// and Repositorio-before-Atualiza sequence as the other BO saves.
        /// </summary>
        public ApiResponseDTO SalvaDescartes(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var descarteDTO = JsonConvert.DeserializeObject<DescarteDeMateriaPrimaPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var descarteBO = descarteDTO.Id == 0 ? new DescarteDeMateriaPrimaPackingBO() : repositorio.DescarteDeMateriaPrimaPacking.ConsultaDescarte(descarteDTO.Id);
                if (descarteBO == null)
                    throw new Exception("Descarte não encontrado!");
                descarteBO.Repositorio = repositorio;
                descarteBO.Atualiza(descarteDTO);
                repositorio.DescarteDeMateriaPrimaPacking.SalvaDescarte(descarteBO);
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(descarteBO.Identificador)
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
        /// The route value named idOrdem is converted with ToInt and passed to
        /// DescarteDeMateriaPrimaPackingReader.ConsultaDescarte.
        /// </summary>
        public ApiResponseDTO ConsultaDescartes(string sessionId, string idOrdem)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var descarte = new DescarteDeMateriaPrimaPackingReader().ConsultaDescarte(idOrdem.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(descarte),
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
        /// Updates an order's outgoing invoice relation, then sets the remittance invoice on the
        /// pallets listed in PalletsConfirmados. Both steps are submitted before commit.
        /// </summary>
        public ApiResponseDTO SalvaNota(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var repositorio = new Repositorio();
                var ordemDTO = JsonConvert.DeserializeObject<OrdemDeProducaoPackingDTO>(new StreamReader(inputStream).ReadToEnd());
                var ordemBO = ordemDTO.Id == 0 ? new OrdemDeProducaoPackingBO() : repositorio.OrdemDeProducaoPacking.ConsultaOrdem(ordemDTO.Id);
                if (ordemBO == null)
                    throw new Exception("Ordem de produção não encontrada!");
                ordemBO.Repositorio = repositorio;
                ordemBO.Atualiza(ordemDTO);
                repositorio.OrdemDeProducaoPacking.SalvaRelacaoNotasFiscaisDeSaida(ordemBO);
                repositorio.SubmitChanges();
                //Colocando nota apenas nos pallets que foram confirmados:
                var palletsDaOrdemDict = repositorio.PalletDaProducaoPacking.ListaPalletsDaOrdem(ordemBO.Id).ToDictionary(p => p.Id);
                foreach (var palletDTO in ordemDTO.PalletsConfirmados)
                {
                    // Each confirmed pallet must belong to this order; a pallet id outside the
                    // order aborts the request. The assignment uses NotaFiscalDeRemessa?.Id, so a
                    // confirmed pallet sent without a note gets a null IdNotaFiscalDeRemessa.
                    // Example: an order with pallets 4, 5 and 6, and a request confirming 5 with
                    // note 90 and 6 without a note, gives 5→90, 6→null, and 4 unchanged.
                    if (!palletsDaOrdemDict.ContainsKey(palletDTO.Id))
                        throw new Exception("Pallet da produção não encontrado!");
                    palletsDaOrdemDict[palletDTO.Id].IdNotaFiscalDeRemessa = palletDTO.NotaFiscalDeRemessa?.Id;
                }
                // The headers of all the order's pallets are saved, including those not listed in
                // PalletsConfirmados, which keep their loaded values.
                repositorio.PalletDaProducaoPacking.SalvaPalletsDaProducaoCabecalho(palletsDaOrdemDict.Values);
                repositorio.SubmitChanges();
                WorkingUnit.CommitTransaction();
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(ordemBO.Identificador)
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
        /// Report query. The filter DTO is deserialized from the body and handed to the reader, and
        /// the reader's result is serialized into Dados.
        /// </summary>
        public ApiResponseDTO ListaProducaoEPremioDasEmbaladeiras(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtroDTO = JsonConvert.DeserializeObject<FiltroDaProducaoEPremioDasEmbaladeirasDTO>(new StreamReader(inputStream).ReadToEnd());
                var producao = new ProducaoEPremioDasEmbaladeirasReader().ListaProducao(filtroDTO);
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(producao)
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
        /// Same pattern as the report above, using the box-size filter DTO and its matching reader.
        /// </summary>
        public ApiResponseDTO ListaProducaoDasEmbaladeirasPorTamanhoDeCaixa(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtroDTO = JsonConvert.DeserializeObject<FiltroDaProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO>(new StreamReader(inputStream).ReadToEnd());
                var producao = new ProducaoDasEmbaladeirasPorTamanhoDeCaixaReader().ListaProducao(filtroDTO);
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(producao)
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
        /// Same report pattern, using the plot filter DTO and its matching reader.
        /// </summary>
        public ApiResponseDTO ListaProducaoPorParcela(string sessionId, Stream inputStream)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var filtroDTO = JsonConvert.DeserializeObject<FiltroDaProducaoPorParcelaDTO>(new StreamReader(inputStream).ReadToEnd());
                var producao = new ProducaoPorParcelaReader().ListaProducao(filtroDTO);
                return new ApiResponseDTO
                {
                    IsSucesso = true,
                    Dados = JsonConvert.SerializeObject(producao)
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
        /// Ranking for one production date and packing house. The date text goes through ToDateTime
        /// and .Value is taken; if that yields an empty nullable, the resulting
        /// InvalidOperationException is returned as Mensagem.
        /// </summary>
        public ApiResponseDTO GeraRankingDasEmbaladeiras(string sessionId, string dataDaProducao, string idPackingHouse)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                var ranking = new RankingDasEmbaladeirasReader().GeraRanking(dataDaProducao.ToDateTime().Value, idPackingHouse.ToInt());
                return new ApiResponseDTO
                {
                    Dados = JsonConvert.SerializeObject(ranking),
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
    }
}
