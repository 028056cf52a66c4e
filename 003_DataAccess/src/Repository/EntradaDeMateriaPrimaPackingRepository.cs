/*
 * Reads, saves and deletes raw-material entries of the packing house: the containers received for
 * a production order from a field, with their mean weight and net weight. Saving inserts on Id 0
 * or updates a row that must exist. Both saving and deleting only queue changes, which are written
 * on the context's next SubmitChanges.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class EntradaDeMateriaPrimaPackingRepository : RepositoryBase, IEntradaDeMateriaPrimaPackingRepository
    {
        /// <summary>
        /// One query filtered by Id in SQL; null when no entry has that Id.
        /// </summary>
        public EntradaDeMateriaPrimaPackingBO ConsultaEntrada(int idEntrada)
        {
            return Db.GetTable<EntradaDeMateriaPrimaPackingEntity>()
                .Where(entrada => entrada.Id == idEntrada)
                .Select(entrada => new EntradaDeMateriaPrimaPackingBO
                {
                    Id = entrada.Id,
                    TimeStamp = entrada.TimeStamp,
                    IdOrdemDeProducao = entrada.IdOrdemDeProducao,
                    IdLavoura = entrada.IdLavoura,
                    DataDaEntrada = entrada.DataDaEntrada,
                    NumeroDeContentores = entrada.NumeroDeContentores,
                    PesoMedioPorContentor = entrada.PesoMedioPorContentor,
                    PesoLiquido = entrada.PesoLiquido
                })
                .FirstOrDefault();
        }

        public void SalvaEntrada(EntradaDeMateriaPrimaPackingBO entrada)
        {
            var tabela = Db.GetTable<EntradaDeMateriaPrimaPackingEntity>();
            EntradaDeMateriaPrimaPackingEntity entity;
            // Id 0 marks a new entry; any other Id must already be stored, or the call throws
            // before anything is queued.
            if (entrada.Id == 0)
            {
                entity = new EntradaDeMateriaPrimaPackingEntity();
                adapta(entrada, entity);
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<EntradaDeMateriaPrimaPackingEntity>().Where(e => e.Id == entrada.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Entrada de matéria prima não encontrada!");
                }
                adapta(entrada, entity);
            }
            // Lets the business object hear the entity's changes after submit, such as the Id
            // generated for a new entry.
            entity.PropertyChanged += entrada.EntityChanged;
        }

        /// <summary>
        /// Throws for an unknown id; otherwise it only queues the delete.
        /// </summary>
        public void ExcluiEntrada(int idEntrada)
        {
            var tabela = Db.GetTable<EntradaDeMateriaPrimaPackingEntity>();
            var entity = tabela.Cast<EntradaDeMateriaPrimaPackingEntity>().Where(e => e.Id == idEntrada).FirstOrDefault();
            if (entity == null)
            {
                throw new Exception("Entrada de matéria prima não encontrada!");
            }
            tabela.DeleteOnSubmit(entity);
        }

        /// <summary>
        /// Copies the business fields onto the entity for insert and update alike; Id is left to
        /// the entity, and the TimeStamps of both are passed to Copia.
        /// </summary>
        private void adapta(EntradaDeMateriaPrimaPackingBO bo, EntradaDeMateriaPrimaPackingEntity entity)
        {
            entity.IdOrdemDeProducao = bo.IdOrdemDeProducao;
            entity.IdLavoura = bo.IdLavoura;
            entity.DataDaEntrada = bo.DataDaEntrada;
            entity.NumeroDeContentores = bo.NumeroDeContentores;
            entity.PesoMedioPorContentor = bo.PesoMedioPorContentor;
            entity.PesoLiquido = bo.PesoLiquido;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
