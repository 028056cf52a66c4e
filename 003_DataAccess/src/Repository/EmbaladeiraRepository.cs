/*
 * Reads, saves and deletes packers, each tied to a packing house and an employee. Reads go through
 * QueryEmbaladeiras, which maps rows to business objects and runs only when filtered and
 * materialized. Writes load or create the entity, copy fields with adapta and queue the change for
 * the context's next SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class EmbaladeiraRepository : RepositoryBase, IEmbaladeiraRepository
    {
        /// <summary>
        /// Composable: callers add Where or FirstOrDefault, and the filter runs in SQL rather than
        /// in memory.
        /// </summary>
        private IQueryable<EmbaladeiraBO> QueryEmbaladeiras
        {
            get
            {
                return from embaladeira in Db.GetTable<EmbaladeiraEntity>()
                       select new EmbaladeiraBO
                       {
                           Id = embaladeira.Id,
                           TimeStamp = embaladeira.TimeStamp,
                           Nome = embaladeira.Nome,
                           IdPackingHouse = embaladeira.IdPackingHouse,
                           IdFuncionario = embaladeira.IdFuncionario
                       };
            }
        }

        /// <summary>
        /// Null when no packer has this id.
        /// </summary>
        public EmbaladeiraBO ConsultaEmbaladeira(int idEmbaladeira)
        {
            return QueryEmbaladeiras.FirstOrDefault(e => e.Id == idEmbaladeira);
        }

        /// <summary>
        /// Ids not found are left out; an empty input gives an empty list.
        /// </summary>
        public List<EmbaladeiraBO> ListaEmbaladeiras(IEnumerable<int> idsEmbaladeiras)
        {
            // Materialized so LINQ to SQL sends the ids as an IN list.
            var ids = idsEmbaladeiras.ToList();
            return QueryEmbaladeiras.Where(e => ids.Contains(e.Id)).ToList();
        }

        /// <summary>
        /// Id 0 queues a new packer; any other id must exist.
        /// </summary>
        public void SalvaEmbaladeira(EmbaladeiraBO embaladeira)
        {
            var tabela = Db.GetTable<EmbaladeiraEntity>();
            EmbaladeiraEntity entity;
            if (embaladeira.Id == 0)
            {
                entity = new EmbaladeiraEntity();
                adapta(embaladeira, entity);
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<EmbaladeiraEntity>().Where(e => e.Id == embaladeira.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Embaladeira não encontrada!");
                }
                adapta(embaladeira, entity);
            }
            // Subscribed on both paths, so the business object hears the entity's changes after
            // submit, such as the generated Id of a new packer.
            entity.PropertyChanged += embaladeira.EntityChanged;
        }

        /// <summary>
        /// Only queues the delete; an id that does not exist is refused.
        /// </summary>
        public void ExcluiEmbaladeira(int idEmbaladeira)
        {
            var tabela = Db.GetTable<EmbaladeiraEntity>();
            var entity = tabela.Cast<EmbaladeiraEntity>().Where(e => e.Id == idEmbaladeira).FirstOrDefault();
            if (entity == null)
            {
                throw new Exception("Embaladeira não encontrada!");
            }
            tabela.DeleteOnSubmit(entity);
        }

        /// <summary>
        /// Copies name, packing house and employee; Id is never copied, so an update cannot move a
        /// row to another id. The TimeStamps of both are passed to Copia.
        /// </summary>
        private void adapta(EmbaladeiraBO bo, EmbaladeiraEntity entity)
        {
            entity.Nome = bo.Nome;
            entity.IdPackingHouse = bo.IdPackingHouse;
            entity.IdFuncionario = bo.IdFuncionario;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
