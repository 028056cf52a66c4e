/*
 * Reads a quotation map with its suppliers, items and each item's quotes into one
 * MapaDeCotacoesBO, and queues the saving or deletion of that whole tree on Db. ConsultaMapa runs
 * one query per table and groups the quotes by item in memory. SalvaMapa matches stored children
 * by Id, and ExcluiMapa queues the quotes, items, suppliers and then the map itself. Nothing is
 * written until the context is submitted, so keys produced at insert reach the children through
 * PropertyChanged handlers attached by segueMapa and by SalvaMapa.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class MapaDeCotacoesRepository : RepositoryBase, IMapaDeCotacoesRepository
    {
        public MapaDeCotacoesBO ConsultaMapa(int idMapa)
        {
            MapaDeCotacoesEntity entity = Db.GetTable<MapaDeCotacoesEntity>().Cast<MapaDeCotacoesEntity>().Where(m => m.Id == idMapa).FirstOrDefault();
            // An unknown id gives null before any child table is queried.
            if (entity == null)
            {
                return null;
            }
            var mapa = new MapaDeCotacoesBO { Id = entity.Id, TimeStamp = entity.TimeStamp, IdEmpresa = entity.IdEmpresa, Data = entity.Data, Descricao = entity.Descricao };
            // Suppliers come back in Sequencia order; ToList runs the query first, so the
            // projection to FornecedorBO happens in memory.
            mapa.Fornecedores.AddRange(Db.GetTable<FornecedorDeMapaDeCotacaoEntity>().Where(f => f.IdMapa == idMapa).OrderBy(f => f.Sequencia).ToList()
                .Select(f => new MapaDeCotacoesBO.FornecedorBO { Id = f.Id, TimeStamp = f.TimeStamp, IdMapa = f.IdMapa, IdFornecedor = f.IdFornecedor, Sequencia = f.Sequencia, NomeDoContato = f.NomeDoContato }));
            List<ItemDeMapaDeCotacoesEntity> itens = Db.GetTable<ItemDeMapaDeCotacoesEntity>().Where(i => i.IdMapa == idMapa).OrderBy(i => i.Id).ToList();
            List<int> idsItens = itens.Select(i => i.Id).ToList();
            // A single query fetches the quotes of all the map's items, with Contains sent as a
            // list of ids. ToLookup groups the rows by item, so each item below takes its own
            // quotes without another round trip.
            ILookup<int, CotacaoDeItemDeMapaEntity> cotacoes = Db.GetTable<CotacaoDeItemDeMapaEntity>().Where(c => idsItens.Contains(c.IdItemDoMapa)).ToLookup(c => c.IdItemDoMapa);
            foreach (ItemDeMapaDeCotacoesEntity i in itens)
            {
                var item = new MapaDeCotacoesBO.ItemBO { Id = i.Id, TimeStamp = i.TimeStamp, IdMapa = i.IdMapa, IdItemDeRequisicao = i.IdItemDeRequisicao, IdItemDeEstoque = i.IdItemDeEstoque,
                                                         Descricao = i.Descricao, IdUnidadeDeMedida = i.IdUnidadeDeMedida, Quantidade = i.Quantidade };
                // Indexing an ILookup with an id that has no rows yields an empty sequence, so an
                // item without quotes gets an empty Cotacoes list rather than an error.
                item.Cotacoes.AddRange(cotacoes[i.Id].Select(c => new MapaDeCotacoesBO.CotacaoBO { Id = c.Id, TimeStamp = c.TimeStamp, IdFornecedor = c.IdFornecedor, ValorUnitario = c.ValorUnitario }));
                mapa.Itens.Add(item);
            }
            return mapa;
        }

        /// <summary>
        /// Queues the map: stored suppliers and items matched by Id are updated, the others
        /// inserted (a supplier takes the next key of its table) and those left over deleted; the
        /// quotes of each item are written anew. New children follow the keys the database gives.
        /// </summary>
        public void SalvaMapa(MapaDeCotacoesBO mapa)
        {
            MapaDeCotacoesEntity entity;
            // Id 0 marks a new map: its entity is queued for insert and has no key of its own
            // until submit.
            if (mapa.Id == 0)
            {
                entity = new MapaDeCotacoesEntity();
                Db.GetTable<MapaDeCotacoesEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<MapaDeCotacoesEntity>().Cast<MapaDeCotacoesEntity>().Where(m => m.Id == mapa.Id).FirstOrDefault();
                if (entity == null)
                {
                    // A nonzero Id that is not stored is refused instead of being inserted as a
                    // new map.
                    throw new Exception("Mapa não encontrado!");
                }
            }
            entity.IdEmpresa = mapa.IdEmpresa;
            entity.Data = mapa.Data;
            entity.Descricao = mapa.Descricao;
            Copia(mapa.TimeStamp, entity.TimeStamp);
            // The handler is attached after the fields are set, so the assignments above do not
            // reach it; only changes the entity raises later do.
            entity.PropertyChanged += mapa.EntityChanged;

            var fornecedores = Db.GetTable<FornecedorDeMapaDeCotacaoEntity>();
            // The mapa.Id != 0 term keeps a new map from matching stored rows whose IdMapa is 0.
            // Whatever is still in this dictionary after the loop is deleted.
            Dictionary<int, FornecedorDeMapaDeCotacaoEntity> fornecedoresAExcluir = fornecedores.Where(f => f.IdMapa == mapa.Id && mapa.Id != 0).ToDictionary(f => f.Id);
            foreach (MapaDeCotacoesBO.FornecedorBO fornecedor in mapa.Fornecedores)
            {
                // A supplier gets a fresh key from IdProvider here when it has no Id or its Id is
                // not among this map's remaining stored suppliers. Example: two BOs both carry Id
                // 7 and row 7 is stored. The first updates row 7 and removes it from the
                // dictionary; the second then misses and is inserted under a new key.
                if (fornecedor.Id == 0 || !fornecedoresAExcluir.TryGetValue(fornecedor.Id, out FornecedorDeMapaDeCotacaoEntity fornecedorEntity))
                {
                    fornecedor.Id = IdProvider.NextId<FornecedorDeMapaDeCotacaoEntity>();
                    fornecedorEntity = new FornecedorDeMapaDeCotacaoEntity { Id = fornecedor.Id };
                    fornecedores.InsertOnSubmit(fornecedorEntity);
                }
                // Removing marks the stored row as kept; for a freshly keyed supplier the key is
                // absent and Remove does nothing.
                fornecedoresAExcluir.Remove(fornecedor.Id);
                fornecedorEntity.IdFornecedor = fornecedor.IdFornecedor;
                fornecedorEntity.Sequencia = fornecedor.Sequencia;
                fornecedorEntity.NomeDoContato = fornecedor.NomeDoContato;
                // IdMapa takes the map's key now (0 for a new map) and again whenever the map
                // entity reports a new Id.
                segueMapa(entity, fornecedorEntity, (f, id) => f.IdMapa = id);
                fornecedorEntity.PropertyChanged += fornecedor.EntityChanged;
            }
            // Suppliers stored for this map but absent from mapa.Fornecedores are queued for
            // deletion.
            fornecedores.DeleteAllOnSubmit(fornecedoresAExcluir.Values);

            var itens = Db.GetTable<ItemDeMapaDeCotacoesEntity>();
            var cotacoes = Db.GetTable<CotacaoDeItemDeMapaEntity>();
            Dictionary<int, ItemDeMapaDeCotacoesEntity> itensAExcluir = itens.Where(i => i.IdMapa == mapa.Id && mapa.Id != 0).ToDictionary(i => i.Id);
            List<int> idsItensGravados = itensAExcluir.Keys.ToList();
            // Every stored quote of the map's items is queued for deletion before the loop,
            // because each item's quotes are inserted again from its BO. A quote's own Id in the
            // BO is never used.
            cotacoes.DeleteAllOnSubmit(cotacoes.Where(c => idsItensGravados.Contains(c.IdItemDoMapa)).ToList());
            foreach (MapaDeCotacoesBO.ItemBO item in mapa.Itens)
            {
                if (item.Id == 0 || !itensAExcluir.TryGetValue(item.Id, out ItemDeMapaDeCotacoesEntity itemEntity))
                {
                    // Clearing the Id leaves the item's key to its insert, and the Remove below
                    // then finds nothing under 0.
                    item.Id = 0;
                    itemEntity = new ItemDeMapaDeCotacoesEntity();
                    itens.InsertOnSubmit(itemEntity);
                }
                itensAExcluir.Remove(item.Id);
                itemEntity.IdItemDeRequisicao = item.IdItemDeRequisicao;
                itemEntity.IdItemDeEstoque = item.IdItemDeEstoque;
                itemEntity.Descricao = item.Descricao;
                itemEntity.IdUnidadeDeMedida = item.IdUnidadeDeMedida;
                itemEntity.Quantidade = item.Quantidade;
                segueMapa(entity, itemEntity, (i, id) => i.IdMapa = id);
                itemEntity.PropertyChanged += item.EntityChanged;
                foreach (MapaDeCotacoesBO.CotacaoBO cotacao in item.Cotacoes)
                {
                    // IdItemDoMapa takes the item's current key, which is 0 for an item still to
                    // be inserted; the handler below rewrites it when the item entity reports its
                    // Id.
                    var cotacaoEntity = new CotacaoDeItemDeMapaEntity { IdItemDoMapa = itemEntity.Id, IdFornecedor = cotacao.IdFornecedor, ValorUnitario = cotacao.ValorUnitario };
                    ItemDeMapaDeCotacoesEntity itemDaCotacao = itemEntity;
                    itemEntity.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(ItemDeMapaDeCotacoesEntity.Id))
                            cotacaoEntity.IdItemDoMapa = itemDaCotacao.Id;
                    };
                    cotacaoEntity.PropertyChanged += cotacao.EntityChanged;
                    cotacoes.InsertOnSubmit(cotacaoEntity);
                }
            }
            // Items stored for the map but missing from mapa.Itens are deleted here; their quotes
            // were already queued for deletion above.
            itens.DeleteAllOnSubmit(itensAExcluir.Values);
        }

        public void ExcluiMapa(int idMapa)
        {
            MapaDeCotacoesEntity entity = Db.GetTable<MapaDeCotacoesEntity>().Cast<MapaDeCotacoesEntity>().Where(m => m.Id == idMapa).FirstOrDefault();
            // An unknown id throws before anything is queued.
            if (entity == null)
            {
                throw new Exception("Mapa não encontrado!");
            }
            List<ItemDeMapaDeCotacoesEntity> itens = Db.GetTable<ItemDeMapaDeCotacoesEntity>().Where(i => i.IdMapa == idMapa).ToList();
            List<int> idsItens = itens.Select(i => i.Id).ToList();
            // Quotes carry only IdItemDoMapa, so they are found through the map's items; with no
            // items, Contains matches nothing.
            Db.GetTable<CotacaoDeItemDeMapaEntity>().DeleteAllOnSubmit(Db.GetTable<CotacaoDeItemDeMapaEntity>().Where(c => idsItens.Contains(c.IdItemDoMapa)).ToList());
            Db.GetTable<ItemDeMapaDeCotacoesEntity>().DeleteAllOnSubmit(itens);
            Db.GetTable<FornecedorDeMapaDeCotacaoEntity>().DeleteAllOnSubmit(Db.GetTable<FornecedorDeMapaDeCotacaoEntity>().Where(f => f.IdMapa == idMapa).ToList());
            Db.GetTable<MapaDeCotacoesEntity>().DeleteOnSubmit(entity);
        }

        /// <summary>
        /// The child takes the map's key now and again when the database generates it.
        /// </summary>
        private static void segueMapa<T>(MapaDeCotacoesEntity mapa, T filho, Action<T, int> defineIdMapa)
        {
            defineIdMapa(filho, mapa.Id);
            mapa.PropertyChanged += (sender, e) =>
            {
                // mapa.Id is read when the event fires, so the child gets the key assigned at
                // insert and not the 0 it was given first.
                if (e.PropertyName == nameof(MapaDeCotacoesEntity.Id))
                    defineIdMapa(filho, mapa.Id);
            };
        }
    }
}
