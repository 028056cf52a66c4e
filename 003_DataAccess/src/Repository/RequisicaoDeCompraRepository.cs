/*
 * Loads purchase requisitions with their items and queues saves of them, through the unit of
 * work's context. ListaRequisicoes is the only read path: ConsultaRequisicao and
 * ListaRequisicoesContendo turn their input into requisition ids and call it. It builds each
 * requisition from three queries: the requisitions, their latest version number and their items.
 * SalvaRequisicao queues the requisition and reconciles its items against the stored ones. New
 * items are linked to the requisition's key even if the database only assigns that key on submit.
 * Nothing is written until the shared context is submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.DBView;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class RequisicaoDeCompraRepository : RepositoryBase, IRequisicaoDeCompraRepository
    {
        private IQueryable<RequisicaoDeCompraEntity> QueryRequisicoes
        {
            get { return Db.GetTable<RequisicaoDeCompraEntity>(); }
        }

        /// <summary>
        /// Returns null when no requisition has that id.
        /// </summary>
        public RequisicaoDeCompraBO ConsultaRequisicao(int idRequisicao)
        {
            return ListaRequisicoes(new List<int> { idRequisicao }).FirstOrDefault();
        }

        public List<RequisicaoDeCompraBO> ListaRequisicoes(List<int> idsRequisicoes)
        {
            // Each of the three queries is a separate round trip filtered by the same id list. Ids
            // with no requisition simply yield nothing.
            List<RequisicaoDeCompraEntity> requisicoes = QueryRequisicoes.Where(r => idsRequisicoes.Contains(r.Id)).ToList();
            // ToDictionary throws if the view returns two rows for one requisition, so the view
            // must hold at most one row per requisition. A requisition with no row in the view
            // gets version 0.
            Dictionary<int, int> versoes = Db.GetTable<UltimaVersaoDeRequisicaoDeCompraDBView>().Where(v => idsRequisicoes.Contains(v.IdRequisicao)).ToDictionary(v => v.IdRequisicao, v => v.NumeroDaVersao);
            // Items are sorted by Id before grouping, so each requisition's Itens come out in key
            // order. A requisition without items gets an empty sequence from the lookup.
            ILookup<int, ItemDeRequisicaoDeCompraEntity> itens = Db.GetTable<ItemDeRequisicaoDeCompraEntity>().Where(i => idsRequisicoes.Contains(i.IdRequisicaoDeCompra)).OrderBy(i => i.Id).ToLookup(i => i.IdRequisicaoDeCompra);
            // The result is ordered by Id whatever the order of idsRequisicoes: ids [7, 3] give
            // requisition 3, then 7. Guid.Parse throws if a stored Uid is not valid GUID text.
            return requisicoes.OrderBy(r => r.Id).Select(r =>
            {
                var requisicao = new RequisicaoDeCompraBO
                {
                    Id = r.Id,
                    Uid = Guid.Parse(r.Uid),
                    IdEmpresa = r.IdEmpresa,
                    Data = r.Data,
                    IdUsuario = r.IdUsuario,
                    Prioridade = r.Prioridade,
                    Observacoes = r.Observacoes,
                    SituacaoDaRequisicao = r.Situacao,
                    IsCompraEncerrada = r.IsCompraEncerrada,
                    NumeroDaUltimaVersao = versoes.TryGetValue(r.Id, out int versao) ? versao : 0,
                    TimeStamp = r.TimeStamp
                };
                requisicao.Itens.AddRange(itens[r.Id].Select(i => new RequisicaoDeCompraBO.Item
                {
                    Id = i.Id,
                    IdRequisicaoDeCompra = i.IdRequisicaoDeCompra,
                    IdItemDeEstoque = i.IdItemDeEstoque,
                    Descricao = i.Descricao,
                    IdUnidadeDeMedida = i.IdUnidadeDeMedida,
                    Quantidade = i.Quantidade,
                    TimeStamp = i.TimeStamp
                }));
                return requisicao;
            }).ToList();
        }

        public List<RequisicaoDeCompraBO> ListaRequisicoesContendo(List<int> idsItens)
        {
            // Each matching item contributes its requisition once. The requisitions returned carry
            // all their items, not only the ones asked for.
            List<int> idsRequisicoes = Db.GetTable<ItemDeRequisicaoDeCompraEntity>().Where(i => idsItens.Contains(i.Id)).Select(i => i.IdRequisicaoDeCompra).Distinct().ToList();
            return ListaRequisicoes(idsRequisicoes);
        }

        public void SalvaRequisicoes(IEnumerable<RequisicaoDeCompraBO> requisicoes)
        {
            // Saved one at a time. An exception stops the loop, and the requisitions handled
            // before it stay queued.
            foreach (RequisicaoDeCompraBO requisicao in requisicoes)
            {
                SalvaRequisicao(requisicao);
            }
        }

        /// <summary>
        /// Queues the requisition and its items: stored items matched by Id are updated, the others
        /// inserted with the requisition's key (followed when the database generates it) and stored
        /// items left over deleted.
        /// </summary>
        public void SalvaRequisicao(RequisicaoDeCompraBO requisicao)
        {
            RequisicaoDeCompraEntity entity;
            if (requisicao.Id == 0)
            {
                entity = new RequisicaoDeCompraEntity();
                adapta(requisicao, entity);
                Db.GetTable<RequisicaoDeCompraEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<RequisicaoDeCompraEntity>().Cast<RequisicaoDeCompraEntity>().Where(r => r.Id == requisicao.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Requisição não encontrada!");
                }
                adapta(requisicao, entity);
            }
            // Lets the business object's handler follow later changes to the entity, such as the
            // key set on submit.
            entity.PropertyChanged += requisicao.EntityChanged;

            var itens = Db.GetTable<ItemDeRequisicaoDeCompraEntity>();
            // Starts as every stored item of the requisition, keyed by Id. Each item matched below
            // is taken out, so what remains at the end is what the business object no longer
            // holds. A new requisition has no stored items, so no query is run.
            Dictionary<int, ItemDeRequisicaoDeCompraEntity> paraExcluir = requisicao.Id == 0
                ? new Dictionary<int, ItemDeRequisicaoDeCompraEntity>()
                : itens.Where(i => i.IdRequisicaoDeCompra == requisicao.Id).ToDictionary(i => i.Id);
            foreach (RequisicaoDeCompraBO.Item item in requisicao.Itens)
            {
                ItemDeRequisicaoDeCompraEntity itemEntity;
                // Items are matched by Id only within this requisition. An Id that belongs to
                // another requisition, or that an earlier item in this list already claimed, is
                // not found and falls to the insert branch.
                if (item.Id != 0 && paraExcluir.TryGetValue(item.Id, out itemEntity))
                {
                    paraExcluir.Remove(item.Id);
                }
                else
                {
                    // Example: stored items 5, 6 and 7, and business items with Id 5, 0 and 9.
                    // Item 5 is updated, 0 and 9 are inserted (9 has its Id reset to 0 here), and
                    // 6 and 7 are deleted.
                    item.Id = 0;
                    itemEntity = new ItemDeRequisicaoDeCompraEntity();
                    itens.InsertOnSubmit(itemEntity);
                }
                adapta(item, itemEntity);
                // For a new requisition, entity.Id is still 0 at this point. The handler below
                // copies the key into the item when the context sets it on the requisition.
                itemEntity.IdRequisicaoDeCompra = entity.Id;
                // The local copy keeps each handler tied to its own item entity.
                ItemDeRequisicaoDeCompraEntity itemDaRequisicao = itemEntity;
                entity.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(RequisicaoDeCompraEntity.Id))
                        itemDaRequisicao.IdRequisicaoDeCompra = ((RequisicaoDeCompraEntity)sender).Id;
                };
                itemEntity.PropertyChanged += item.EntityChanged;
            }
            // Deletes are queued only after every item has been matched, so an item the business
            // object still holds is never among them.
            if (paraExcluir.Any())
            {
                itens.DeleteAllOnSubmit(paraExcluir.Values);
            }
        }

        /// <summary>
        /// Uid is stored as the GUID's default text form, which ListaRequisicoes parses back. Id
        /// and NumeroDaUltimaVersao are not written; on reading, the version number comes from the
        /// view.
        /// </summary>
        private void adapta(RequisicaoDeCompraBO bo, RequisicaoDeCompraEntity entity)
        {
            entity.Uid = bo.Uid.ToString();
            entity.IdEmpresa = bo.IdEmpresa;
            entity.Data = bo.Data;
            entity.IdUsuario = bo.IdUsuario;
            entity.Prioridade = bo.Prioridade;
            entity.Observacoes = bo.Observacoes;
            entity.Situacao = bo.SituacaoDaRequisicao;
            entity.IsCompraEncerrada = bo.IsCompraEncerrada;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }

        /// <summary>
        /// The link to the requisition is not set here; SalvaRequisicao sets it right after this
        /// call.
        /// </summary>
        private void adapta(RequisicaoDeCompraBO.Item bo, ItemDeRequisicaoDeCompraEntity entity)
        {
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.Descricao = bo.Descricao;
            entity.IdUnidadeDeMedida = bo.IdUnidadeDeMedida;
            entity.Quantidade = bo.Quantidade;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
