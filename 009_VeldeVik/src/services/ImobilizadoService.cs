/*
 * Puts the fixed-asset operations behind one service contract. Every method uses the same frame:
 * it validates the session, opens the working unit for that session with Init, does its work, and
 * closes the unit with FinalizeWork in the finally block. Read methods hand off to a manager or
 * reader and return its result. Write methods start a transaction and change data through a
 * manager, a domain service or a Repositorio. They then submit the repository's changes, write the
 * audit entry through TransacaoRealizadaService, and commit. A failure at any of these steps rolls
 * back the transaction and is thrown again as a FaultException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using BusinessObjects.Imobilizados.Depreciacoes;
using BusinessObjects.Imobilizados.Imoveis;
using BusinessObjects.manager;
using Constants.Constants;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.entity;
using Domain.Imobilizado;

namespace VeldeVik.services
{
    /// <summary>
    /// The fixed assets (SOAP): categories, items, meter resets, maintenance summary, the report by
    /// business unit, depreciations and rural properties. Every operation checks the session before
    /// its try block; a failure rolls the changes back and is thrown as a fault carrying its message.
    /// Changes are recorded in the audit log in the same transaction.
    /// </summary>
    public class ImobilizadoService : IImobilizadoService
    {
        public IEnumerable<CategoriaDeImobilizado> ListaCategoriasDeImobilizado(string sessionId)
        {
            // Validation runs before the try. A rejected session therefore raises whatever
            // ValidateSession throws rather than a FaultException, and the finally block is never
            // entered, so FinalizeWork is not called for a unit that Init never opened.
            SessionController.ValidateSession(sessionId);
            try
            {
                // Init is inside the try. If it throws, the error still becomes a fault and
                // FinalizeWork still runs in the finally block.
                WorkingUnit.Init(sessionId);
                return new CategoriaDeImobilizadoManager().Lista();
            }
            catch (Exception ex)
            {
                // Only the message reaches the client. The original exception type, inner
                // exceptions and stack trace are dropped here.
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public IEnumerable<CategoriaDeImobilizadoDTO> ListaCategoriasDeImobilizadoDTO(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // ToList runs the Select while still inside the try. Mapping therefore happens
                // before FinalizeWork closes the unit, and any error it raises is turned into a
                // fault. Only Id, Nome and ConsomeCombustivel are copied into each DTO.
                return new CategoriaDeImobilizadoManager().Lista().Select(c => new CategoriaDeImobilizadoDTO
                {
                    Id = c.Id,
                    Nome = c.Nome,
                    ConsomeCombustivel = c.ConsomeCombustivel
                }).ToList();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Null when no category has the id.
        /// </summary>
        public CategoriaDeImobilizado ConsultaCategoriaDeImobilizado(string sessionId, int idCategoria)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new CategoriaDeImobilizadoManager().Consulta(idCategoria);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Id 0 creates a category; the saved category comes back with its Id and row version.
        /// </summary>
        public CategoriaDeImobilizado SalvaCategoriaDeImobilizado(string sessionId, CategoriaDeImobilizado categoria)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // The action is decided before Salva, because the summary says the saved category
                // comes back with its Id. If Salva assigns that Id, a check made after saving
                // would see a non-zero value and log a new category as "ALTERAÇÃO" instead of
                // "INCLUSÃO".
                bool inclusao = categoria.Id == 0;
                new CategoriaDeImobilizadoManager().Salva(categoria);

                // categoria.Id is read after Salva, so the audit entry carries the category's Id
                // as it stands once saved.
                new TransacaoRealizadaService().Salva(sessionId, Tela.CategoriasDeImobilizado, inclusao ? "INCLUSÃO" : "ALTERAÇÃO", categoria.Id);

                // The commit comes after both the save and the audit entry. A failure in either
                // step reaches the rollback below, and neither change is kept.
                WorkingUnit.CommitTransaction();

                return categoria;
            }
            catch (Exception ex)
            {
                // Rollback is called for any exception in the try, including one raised by Init
                // before StartTransaction ran.
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// A category that items use is not deleted.
        /// </summary>
        public void ExcluiCategoriaDeImobilizado(string sessionId, CategoriaDeImobilizado categoria)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // Only categoria.Id is used from the object the caller passes. Its other fields do
                // not affect the delete or the audit entry.
                new CategoriaDeImobilizadoManager().Exclui(categoria.Id);

                new TransacaoRealizadaService().Salva(sessionId, Tela.CategoriasDeImobilizado, "EXCLUSÃO", categoria.Id);

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public List<ItemDeImobilizadoDTO> ListaItensDeImobilizado(string sessionId, bool incluirAtivos, bool incluirInativos)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // Both flags go to the reader unchanged. Which items each combination returns is
                // decided inside ListaItens.
                return new ItemDeImobilizadoReader().ListaItens(incluirAtivos, incluirInativos);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The active items of the categories whose technical parameters make them fuel consumers.
        /// </summary>
        public List<ItemDeImobilizadoDTO> ListaItensQueConsomemCombustivel(string sessionId)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ItemDeImobilizadoReader().ListaItensQueConsomemCombustivel();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public List<ItemDeImobilizadoDTO> ListaItensDeImobilizadoQueNaoPossuemComponentes(string sessionId, int idEmpresa)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // idEmpresa is passed as is. The service does not check it against the session.
                return new ItemDeImobilizadoReader().ListaItensQueNaoPossuemComponentes(idEmpresa);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Null when no item has the id.
        /// </summary>
        public ItemDeImobilizadoDTO ConsultaItemDeImobilizado(string sessionId, int idItem)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ItemDeImobilizadoReader().ConsultaItem(idItem);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Id 0 creates an item; any other Id must exist.
        /// </summary>
        public IdentificadorDTO SalvaItemDeImobilizado(string sessionId, ItemDeImobilizadoDTO itemDTO)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The conditional operator binds more loosely than ??, so the throw applies only
                // to the lookup branch. With Id 0 a fresh ItemDeImobilizadoBO is built. With Id 5
                // the item is loaded, and if no item 5 exists the not-found message is thrown
                // before anything is written.
                var item = itemDTO.Id == 0 ? new ItemDeImobilizadoBO() : repositorio.ItensDoImobilizado.Consulta(itemDTO.Id)
                           ?? throw new Exception("Item do imobilizado não encontrado!");
                // The item gets the same repository that later saves it and submits its changes,
                // and it gets it before Atualiza copies the DTO into it.
                item.Repositorio = repositorio;
                // When the DTO has no TimeStamp, the item keeps the value it already has: the
                // loaded one for an existing item, or the new object's default. A null never
                // overwrites it.
                item.TimeStamp = itemDTO.TimeStamp ?? item.TimeStamp;
                item.Atualiza(itemDTO);
                repositorio.ItensDoImobilizado.Salva(item);
                // SubmitChanges runs before the audit entry, and the audit entry reads item.Id.
                // The action name comes from itemDTO.Id, which this method does not change.
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, itemDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", item.Id);

                WorkingUnit.CommitTransaction();

                // The caller gets the item's Identificador as it stands after the submit, not the
                // DTO it sent.
                return item.Identificador;
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Records the reset: the item's meter history restarts at zero from the reference date.
        /// </summary>
        public void ZeraHorimetroOdometro(string sessionId, int idItemDeImobilizado, DateTime dataDeReferencia)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The existence check comes first. An unknown id fails with the not-found message
                // before the reset is stored.
                if (repositorio.ItensDoImobilizado.Consulta(idItemDeImobilizado) == null)
                    throw new Exception("Item do imobilizado não encontrado!");
                repositorio.ItensDoImobilizado.SalvaZeramentoDeHorimetroOdometro(idItemDeImobilizado, dataDeReferencia);
                repositorio.SubmitChanges();

                // In a custom format string, "/" is replaced by the current culture's date
                // separator. The audit text can therefore differ between servers with different
                // culture settings, while the hours and minutes always use 24-hour form.
                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "ALTERAÇÃO", idItemDeImobilizado,
                                                      "ZERAMENTO DE HORÍMETRO/ODÔMETRO EM " + dataDeReferencia.ToString("dd/MM/yyyy HH:mm"));

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public SinteseDasManutencoesDoAtivoFixoDTO ConsultaSinteseDasManutencoesDoAtivoFixo(string sessionId, FiltroSinteseDasManutencoesDoAtivoFixoDTO filtro)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The filter goes to the reader unchanged. The service adds no checks of its own.
                return new ManutencaoDeAtivoFixoReader().ConsultaSintese(filtro);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ImobilizadoPorUnidadeDeNegocioDTO MontaRelatorioDoImobilizadoPorUnidadeDeNegocio(string sessionId, IEnumerable<int> idsEmpresas, IEnumerable<int> idsUnidadesDeNegocio)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // Both id lists go to the reader as given. Their meaning when empty or null is
                // decided there.
                return new ItemDeImobilizadoReader().MontaRelatorioPorUnidadeDeNegocio(idsEmpresas, idsUnidadesDeNegocio);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public void ContabilizaDepreciacoes(string sessionId, ContabilizacaoDeDepreciacoesDTO contabilizacao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // Contabiliza stages its changes on the shared repository and returns the ids it
                // affected. The single SubmitChanges below writes them, and those ids become the
                // audit entry.
                var ids = new DepreciacoesService(repositorio).Contabiliza(contabilizacao);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.Depreciacoes, "INCLUSÃO", ids);

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public void ExcluiContabilizacaoDeDepreciacoes(string sessionId, int? idAnoAgricola, DateTime? dataDeReferencia, IEnumerable<int> idsItensDeImobilizado)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                // The year, the date and the item ids are all passed through, nulls included. How
                // a missing year or date narrows the deletion is decided by ExcluiContabilizacao.
                var ids = new DepreciacoesService(repositorio).ExcluiContabilizacao(idAnoAgricola, dataDeReferencia, idsItensDeImobilizado);
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.Depreciacoes, "EXCLUSÃO", ids);

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The same value (null too) for every listed item; an unknown item changes none.
        /// </summary>
        public void SalvaFrequenciaDeDepreciacao(string sessionId, IEnumerable<int> idsItens, string frequencia)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // The check sits inside the try, after StartTransaction, so a bad value is rolled
                // back and returned as a fault. Null passes and clears the frequency. Any other
                // value must equal one of the two constants exactly, using ordinal, case-sensitive
                // string equality.
                if (frequencia != null && frequencia != ItemDeImobilizadoBO.FrequenciaMensal && frequencia != ItemDeImobilizadoBO.FrequenciaAnual)
                    throw new Exception("Frequência de depreciação deve ser MENSAL ou ANUAL!");
                var repositorio = new Repositorio();
                var itens = repositorio.ItensDoImobilizado.Lista(idsItens);
                // Requested ids are de-duplicated before counting, so repeats do not cause a false
                // mismatch. For ids 3, 3 and 7, two items are expected. If item 7 does not exist,
                // one item comes back, the counts differ, and the exception is thrown before any
                // item is modified. An empty list gives 0 against 0 and passes.
                if (itens.Count != idsItens.Distinct().Count())
                    throw new Exception("Item do imobilizado não encontrado!");
                foreach (var item in itens)
                {
                    // Every loaded item gets the same value. No item keeps its previous frequency.
                    item.FrequenciaDeDepreciacao = frequencia;
                    repositorio.ItensDoImobilizado.Salva(item);
                }
                repositorio.SubmitChanges();

                // The audit entry logs the ids of the loaded items, so repeated request ids appear
                // once. An empty request still writes an entry, with no ids.
                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "ALTERAÇÃO", itens.Select(i => i.Id));

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The same value (null too) for every listed item; an unknown item changes none.
        /// </summary>
        public void SalvaVidaUtil(string sessionId, IEnumerable<int> idsItens, int? vidaUtil)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // Null clears the useful life. A value of 0 or less is rejected: 0 throws, 60 is
                // accepted. The check sits inside the transaction, so a rejection rolls back
                // cleanly.
                if (vidaUtil != null && vidaUtil <= 0)
                    throw new Exception("Vida útil deve ser maior que zero!");
                var repositorio = new Repositorio();
                var itens = repositorio.ItensDoImobilizado.Lista(idsItens);
                // This uses the same duplicate-tolerant count as the frequency update. One unknown
                // id stops the whole batch before any item is changed.
                if (itens.Count != idsItens.Distinct().Count())
                    throw new Exception("Item do imobilizado não encontrado!");
                foreach (var item in itens)
                {
                    // The same nullable value is assigned to every item in the batch.
                    item.VidaUtil = vidaUtil;
                    repositorio.ItensDoImobilizado.Salva(item);
                }
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "ALTERAÇÃO", itens.Select(i => i.Id));

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The same value (null too) for every listed item; an unknown item changes none.
        /// </summary>
        public void SalvaCentroDeCustoDepreciacao(string sessionId, IEnumerable<int> idsItens, int? idCentroDeCustoDepreciacao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // Unlike the two batch updates above, this one does not validate the value. Any
                // cost center id, or null, is assigned as given.
                var repositorio = new Repositorio();
                var itens = repositorio.ItensDoImobilizado.Lista(idsItens);
                if (itens.Count != idsItens.Distinct().Count())
                    throw new Exception("Item do imobilizado não encontrado!");
                foreach (var item in itens)
                {
                    // Null removes the depreciation cost center from every listed item.
                    item.IdCentroDeCustoDepreciacao = idCentroDeCustoDepreciacao;
                    repositorio.ItensDoImobilizado.Salva(item);
                }
                repositorio.SubmitChanges();

                new TransacaoRealizadaService().Salva(sessionId, Tela.InventarioDoImobilizado, "ALTERAÇÃO", itens.Select(i => i.Id));

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public ImoveisRuraisDTO ListaImoveisRurais(string sessionId, FiltroDeImoveisRuraisDTO filtro)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // The filter goes to ImovelRuralReader unchanged.
                return new ImovelRuralReader().ListaImoveis(filtro);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The company's active properties.
        /// </summary>
        public ImoveisRuraisDTO ListaImoveisHabilitadosParaLancamentos(string sessionId, int idEmpresa)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                // idEmpresa is passed as is. Which properties count as active is decided by the
                // reader.
                return new ImovelRuralReader().ListaImoveisHabilitadosParaLancamentos(idEmpresa);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Null when no property has the id.
        /// </summary>
        public ImovelRuralDTO ConsultaImovelRural(string sessionId, int idImovel)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return new ImovelRuralReader().ConsultaImovel(idImovel);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public IdentificadorDTO SalvaImovelRural(string sessionId, ImovelRuralDTO imovelDTO)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // The service gets a new Repositorio that is not kept here, and this method does
                // not call SubmitChanges. Saving the changes happens inside
                // ImovelRuralService.Salva before the audit entry and the commit.
                var imovel = new ImovelRuralService(new Repositorio()).Salva(imovelDTO);

                // The action name comes from the DTO's Id as sent, and the logged id comes from
                // the saved property. A new property is therefore logged as "INCLUSÃO" with the id
                // it receives.
                new TransacaoRealizadaService().Salva(sessionId, Tela.ImoveisRurais, imovelDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", imovel.Id);

                WorkingUnit.CommitTransaction();

                return imovel.Identificador;
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// A property that entries name is not deleted, nor are the others of the call.
        /// </summary>
        public void ExcluiImoveisRurais(string sessionId, IEnumerable<int> idsImoveis)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // All ids are deleted in one call. The summary says a property that entries name
                // blocks the others too, and any exception thrown here rolls the whole call back.
                new ImovelRuralService(new Repositorio()).Exclui(idsImoveis);

                // The audit entry logs idsImoveis exactly as the caller sent them, including
                // repeated ids. The ids are not re-read from what was actually deleted.
                new TransacaoRealizadaService().Salva(sessionId, Tela.ImoveisRurais, "EXCLUSÃO", idsImoveis);

                WorkingUnit.CommitTransaction();
            }
            catch (Exception ex)
            {
                WorkingUnit.RollbackTransaction();

                throw new FaultException(ex.Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
