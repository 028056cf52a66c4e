/*
 * Reads input prices and queues changes to them, using the unit of work's context that
 * RepositoryBase supplies. ListaPrecos reaches each price's accounting account through its stock
 * item and stock group, and builds the business objects inside the query. SalvaPrecos and
 * ExcluiPrecos only queue inserts, updates and deletes, so nothing reaches the database until that
 * shared context is submitted. Both saving paths copy fields through adapta, which leaves the
 * entity's key alone and passes the row version to Copia.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.PlanejamentoAgricola;

namespace DataAccess.Repository
{
    public class PrecoDeInsumoRepository : RepositoryBase, IPrecoDeInsumoRepository
    {
        /// <summary>
        /// The prices of the year and season whose stock item belongs to a stock group of the
        /// accounting account.
        /// </summary>
        public List<PrecoDeInsumoBO> ListaPrecos(int idContaContabil, int idAnoAgricola, string safra)
        {
            // These are inner joins, so a price whose stock item or stock group row is missing
            // never appears. The projection is part of the query, so the filter is translated to
            // SQL and only matching rows are fetched.
            return (from preco in Db.GetTable<PrecoDeInsumoEntity>()
                    join item in Db.GetTable<ItemDeEstoqueEntity>() on preco.IdItemDeEstoque equals item.Id
                    join grupo in Db.GetTable<GrupoDeEstoqueEntity>() on item.IdGrupoDeEstoque equals grupo.Id
                    where grupo.IdContaContabil == idContaContabil && preco.IdAnoAgricola == idAnoAgricola && preco.Safra == safra
                    select new PrecoDeInsumoBO()
                    {
                        Id = preco.Id,
                        IdAnoAgricola = preco.IdAnoAgricola,
                        IdItemDeEstoque = preco.IdItemDeEstoque,
                        PrecoUnitario = preco.PrecoUnitario,
                        Safra = preco.Safra,
                        TimeStamp = preco.TimeStamp
                    }).ToList();
        }

        public void SalvaPrecos(List<PrecoDeInsumoBO> precos)
        {
            var tabela = Db.GetTable<PrecoDeInsumoEntity>();
            foreach (var preco in precos)
            {
                // Id 0 marks a price that is not yet stored. A new entity is queued for insert,
                // and the loop moves on without a lookup.
                if (preco.Id == 0)
                {
                    var novoPreco = new PrecoDeInsumoEntity();
                    adapta(preco, novoPreco);
                    // Subscribes the business object's handler to later changes of the entity,
                    // such as values the context fills in on submit.
                    novoPreco.PropertyChanged += preco.EntityChanged;
                    tabela.InsertOnSubmit(novoPreco);
                    continue;
                }
                // A price that has a key but no stored row throws and stops the whole call. Prices
                // handled earlier in the list stay queued in the context.
                var precoEntity = tabela.Cast<PrecoDeInsumoEntity>().Where(p => p.Id == preco.Id).FirstOrDefault();
                if (precoEntity == null)
                {
                    throw new Exception("Preço de insumo não encontrado!");
                }
                adapta(preco, precoEntity);
                precoEntity.PropertyChanged += preco.EntityChanged;
            }
        }

        public void ExcluiPrecos(List<PrecoDeInsumoBO> precos)
        {
            var tabela = Db.GetTable<PrecoDeInsumoEntity>();
            foreach (var preco in precos)
            {
                // A price whose key has no row is ignored without error.
                var precoEntity = tabela.Cast<PrecoDeInsumoEntity>().Where(p => p.Id == preco.Id).FirstOrDefault();
                if (precoEntity != null)
                {
                    tabela.DeleteOnSubmit(precoEntity);
                }
            }
        }

        /// <summary>
        /// Copies every stored field except Id, so the entity keeps its own key. Copia skips the
        /// row version when either side has none, as on a new entity.
        /// </summary>
        private void adapta(PrecoDeInsumoBO bo, PrecoDeInsumoEntity entity)
        {
            entity.IdAnoAgricola = bo.IdAnoAgricola;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.PrecoUnitario = bo.PrecoUnitario;
            entity.Safra = bo.Safra;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
