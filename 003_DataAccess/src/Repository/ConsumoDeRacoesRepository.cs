/*
 * Reads and saves feed consumption records, mapping between the entity and ConsumoDeRacoesBO.
 * Salva queues an insert for id 0, or copies the fields onto the tracked row of an existing id and
 * fails when that id is not found. In both cases it subscribes the business object to the row's
 * change events so that it sees what the context sets on submit.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Pecuaria;

namespace DataAccess.Repository
{
    /// <summary>
    /// Feed consumptions of the lots of animals, mapped between ConsumoDeRacoesBO and its entity.
    /// </summary>
    public class ConsumoDeRacoesRepository : RepositoryBase, IConsumoDeRacoesRepository
    {
        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public ConsumoDeRacoesBO Consulta(int idConsumo)
        {
            // The filter comes after the projection but is still part of the query, so it is sent
            // to the database.
            return (from consumo in Db.GetTable<ConsumoDeRacoesEntity>()
                    select new ConsumoDeRacoesBO
                    {
                        Id = consumo.Id,
                        Data = consumo.Data,
                        IdEmpresa = consumo.IdEmpresa,
                        IdLote = consumo.IdLote,
                        IdItemDeEstoque = consumo.IdItemDeEstoque,
                        IdLocalDeArmazenagem = consumo.IdLocalDeArmazenagem,
                        Quantidade = consumo.Quantidade,
                        Valor = consumo.Valor,
                        TimeStamp = consumo.TimeStamp
                    }).FirstOrDefault(c => c.Id == idConsumo);
        }

        public void Salva(ConsumoDeRacoesBO consumo)
        {
            ConsumoDeRacoesEntity entity;
            if (consumo.Id == 0)
            {
                entity = new ConsumoDeRacoesEntity();
                adapta(consumo, entity);
                Db.GetTable<ConsumoDeRacoesEntity>().InsertOnSubmit(entity);
            }
            else
            {
                // The row is fetched from the table so that the changes become an update; an
                // unknown id throws below.
                entity = Db.GetTable<ConsumoDeRacoesEntity>().Cast<ConsumoDeRacoesEntity>().Where(c => c.Id == consumo.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception(string.Format("Consumo de rações {0} não encontrado!", consumo.Id));
                adapta(consumo, entity);
            }
            entity.PropertyChanged += consumo.EntityChanged;
        }

        /// <summary>
        /// Both paths use this method, so an insert and an update write the same fields; the key is
        /// not written.
        /// </summary>
        private void adapta(ConsumoDeRacoesBO bo, ConsumoDeRacoesEntity entity)
        {
            entity.Data = bo.Data;
            entity.IdEmpresa = bo.IdEmpresa;
            entity.IdLote = bo.IdLote;
            entity.IdItemDeEstoque = bo.IdItemDeEstoque;
            entity.IdLocalDeArmazenagem = bo.IdLocalDeArmazenagem;
            entity.Quantidade = bo.Quantidade;
            entity.Valor = bo.Valor;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
