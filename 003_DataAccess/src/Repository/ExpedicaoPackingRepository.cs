/*
 * Reads and saves a packing-house shipment together with the production pallets it carries, which
 * live in a separate item table linked by the shipment's id. Reading fills IdsPallets with a
 * second query. Saving writes the shipment first and then reconciles its items with IdsPallets.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class ExpedicaoPackingRepository : RepositoryBase, IExpedicaoPackingRepository
    {
        public ExpedicaoPackingBO ConsultaExpedicao(int idExpedicao)
        {
            var expedicao = Db.GetTable<ExpedicaoPackingEntity>()
                .Where(e => e.Id == idExpedicao)
                .Select(e => new ExpedicaoPackingBO
                {
                    Id = e.Id,
                    TimeStamp = e.TimeStamp,
                    IdOrdemDeProducao = e.IdOrdemDeProducao,
                    DataDaExpedicao = e.DataDaExpedicao,
                    Observacoes = e.Observacoes
                })
                .FirstOrDefault();
            // Pallets are read only for a shipment that exists; otherwise null is returned as is.
            if (expedicao != null)
            {
                expedicao.IdsPallets = Db.GetTable<ItemDeExpedicaoPackingEntity>()
                    .Where(i => i.IdExpedicao == idExpedicao)
                    .Select(i => i.IdPalletDaProducao)
                    .ToList();
            }
            return expedicao;
        }

        /// <summary>
        /// A new shipment is inserted first, so its pallets can take its id.
        /// </summary>
        public void SalvaExpedicao(ExpedicaoPackingBO expedicao)
        {
            var tabela = Db.GetTable<ExpedicaoPackingEntity>();
            ExpedicaoPackingEntity entity;
            if (expedicao.Id == 0)
            {
                entity = new ExpedicaoPackingEntity();
                adapta(expedicao, entity);
                tabela.InsertOnSubmit(entity);
                entity.PropertyChanged += expedicao.EntityChanged;
                // Submits every change pending in the context at this point, not only this insert.
                Db.SubmitChanges();
            }
            else
            {
                entity = tabela.Cast<ExpedicaoPackingEntity>().Where(e => e.Id == expedicao.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Expedição não encontrada!");
                }
                adapta(expedicao, entity);
                entity.PropertyChanged += expedicao.EntityChanged;
            }
            var itens = Db.GetTable<ItemDeExpedicaoPackingEntity>();
            // Example: stored pallets 10 and 11 with IdsPallets 11 and 12 delete the item of 10,
            // keep 11 and insert 12; an empty IdsPallets deletes every item.
            var existentes = itens.Where(i => i.IdExpedicao == entity.Id).ToList();
            itens.DeleteAllOnSubmit(existentes.Where(i => !expedicao.IdsPallets.Contains(i.IdPalletDaProducao)));
            // Only pallets with no stored item are inserted, so a pallet that is kept never gets a
            // second row.
            foreach (var idPallet in expedicao.IdsPallets.Where(id => !existentes.Any(i => i.IdPalletDaProducao == id)))
            {
                itens.InsertOnSubmit(new ItemDeExpedicaoPackingEntity
                {
                    IdExpedicao = entity.Id,
                    IdPalletDaProducao = idPallet
                });
            }
        }

        /// <summary>
        /// Copies order, date and notes; the pallets are handled in SalvaExpedicao, not here.
        /// </summary>
        private void adapta(ExpedicaoPackingBO bo, ExpedicaoPackingEntity entity)
        {
            entity.IdOrdemDeProducao = bo.IdOrdemDeProducao;
            entity.DataDaExpedicao = bo.DataDaExpedicao;
            entity.Observacoes = bo.Observacoes;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
