/*
 * Reads and writes varieties. Reads project the variety table into VariedadeBO, either straight
 * from the database or from an in-memory pool that CriaPool fills. Writes stage inserts, updates
 * and deletes on the table and submit nothing themselves. Once CriaPool has run, ConsultaVariedade
 * answers only from the pool, so rows changed afterwards are not seen until CriaPool runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.PlanejamentoAgricola;
using Domain.interfaces;
using DataAccess.Entity;

namespace DataAccess.Repository
{
    public class VariedadeRepository : RepositoryBase, IVariedadeRepository
    {
        /// <summary>
        /// Stays null until CriaPool runs; keyed by variety id.
        /// </summary>
        private Dictionary<int, VariedadeBO> pool;

        private IQueryable<VariedadeBO> QueryVariedades
        {
            get
            {
                return Db.GetTable<VariedadeEntity>().Select(variedade => new VariedadeBO()
                {
                    Ativo = variedade.Ativo ,
                    Ciclo = variedade.Ciclo ,
                    Cor = variedade.Cor ,
                    Id = variedade.Id ,
                    IdCultura = variedade.IdCultura ,
                    Nome = variedade.Nome ,
                    TimeStamp = variedade.TimeStamp
                }) ;
            }
        }
        public void CriaPool()
        {
            pool = QueryVariedades.ToDictionary(t => t.Id);
        }

        /// <summary>
        /// Without a pool, each call runs one query; with a pool, it is a dictionary lookup. An
        /// unknown id gives null either way.
        /// </summary>
        public VariedadeBO ConsultaVariedade(int idVariedade)
        {
            if (pool == null)
            {
                return QueryVariedades.FirstOrDefault(t => t.Id == idVariedade);
            }
            if (!pool.ContainsKey(idVariedade))
            {
                return null;
            }
            return pool[idVariedade];
        }

        public void SalvaVariedade(VariedadeBO variedade)
        {
            var tabela = Db.GetTable<VariedadeEntity>();
            // An Id of 0 marks a new variety. A fresh entity is filled, the BO's EntityChanged is
            // subscribed to its property changes, and the entity is queued for insert.
            if (variedade.Id == 0)
            {
                var novaVariedade = new VariedadeEntity();
                adapta(variedade , novaVariedade);
                novaVariedade.PropertyChanged += variedade.EntityChanged;
                tabela.InsertOnSubmit(novaVariedade);
                return;
            }
            // Otherwise the stored row is loaded and changed in place, with the same subscription;
            // nothing is written here.
            var variedadeEntity = tabela.Cast<VariedadeEntity>().Where(v => v.Id == variedade.Id).FirstOrDefault();
            if (variedadeEntity == null)
            {
                // A nonzero id with no row throws rather than inserting.
                throw new Exception("Variedade não encontrada!");
            }
            adapta(variedade , variedadeEntity);
            variedadeEntity.PropertyChanged += variedade.EntityChanged;
       }

        public void ExcluiVariedade(int idVariedade)
        {
            var tabela = Db.GetTable<VariedadeEntity>();
            var variedadeEntity = tabela.Cast<VariedadeEntity>().Where(v => v.Id == idVariedade).FirstOrDefault();
            if (variedadeEntity == null)
            {
                throw new Exception("Variedade não encontrada!");
            }
            // The row is only queued for deletion, and an unknown id throws first.
            tabela.DeleteOnSubmit(variedadeEntity);
        }

        /// <summary>
        /// Copies every field of the BO onto the entity except Id, with TimeStamp passed through
        /// Copia instead of being assigned.
        /// </summary>
        private void adapta(VariedadeBO bo, VariedadeEntity entity)
        {
            entity.Ativo = bo.Ativo ;
            entity.Ciclo = bo.Ciclo ;
            entity.Cor = bo.Cor ;
            entity.IdCultura = bo.IdCultura ;
            entity.Nome = bo.Nome ;
            Copia(bo.TimeStamp , entity.TimeStamp) ;
        }
    }
}
