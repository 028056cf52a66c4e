/*
 * Reads and writes cost centres, turning entity rows into CentroDeCustoBO through one shared
 * projection. Reads go to the database until CriaPool loads every row into a dictionary keyed by
 * id. From then on Consulta and Lista answer only from that snapshot, so rows saved later are not
 * seen by them. Salva only queues an insert or copies fields onto a tracked row, and nothing is
 * written until the shared context is submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Cost centres; once CriaPool has run, reads are served from that pool only.
    /// </summary>
    public class CentroDeCustoRepository : RepositoryBase, ICentroDeCustoRepository
    {
        /// <summary>
        /// Stays null until CriaPool runs; Consulta and Lista both test it to choose between the
        /// database and the snapshot.
        /// </summary>
        private Dictionary<int, CentroDeCustoBO> pool;

        /// <summary>
        /// Built again on each access; because it is an IQueryable, the filters the readers add run
        /// in the database.
        /// </summary>
        private IQueryable<CentroDeCustoBO> QueryCentrosDeCustos
        {
            get
            {
                return Db.GetTable<CentroDeCustoEntity>().Select(centro => new CentroDeCustoBO
                {
                    Id = centro.Id,
                    TimeStamp = centro.TimeStamp,
                    Nome = centro.Nome,
                    Tipo = centro.Tipo,
                    Ativo = centro.Ativo,
                    IdUnidade = centro.IdUnidade,
                    IdUnidadeDeMedida = centro.IdUnidadeDeMedida,
                    Capacidade = centro.Capacidade,
                    QuantidadeProduzida = centro.QuantidadeProduzida
                });
            }
        }

        public void CriaPool()
        {
            // Calling it again replaces the snapshot with a fresh load.
            pool = QueryCentrosDeCustos.ToDictionary(c => c.Id);
        }

        public CentroDeCustoBO Consulta(int idCentroDeCusto)
        {
            if (pool == null)
            {
                return QueryCentrosDeCustos.FirstOrDefault(c => c.Id == idCentroDeCusto);
            }
            // A missing id gives null, the same result as FirstOrDefault on the database path.
            return pool.TryGetValue(idCentroDeCusto, out CentroDeCustoBO centro) ? centro : null;
        }

        public List<CentroDeCustoBO> Lista(IEnumerable<int> idsCentrosDeCustos)
        {
            // Duplicates are removed first, so ids 3, 3, 7 give at most two results on either
            // path.
            var ids = idsCentrosDeCustos.Distinct().ToList();
            if (pool == null)
            {
                // Contains on a local list becomes an IN over the ids, and the rows come back in
                // whatever order the database returns.
                return QueryCentrosDeCustos.Where(c => ids.Contains(c.Id)).ToList();
            }
            // The snapshot path keeps the caller's order and skips unknown ids: for ids 7, 3, 9
            // with only 3 and 7 pooled, the result is 7 then 3.
            return ids.Where(id => pool.ContainsKey(id)).Select(id => pool[id]).ToList();
        }

        /// <summary>
        /// Id 0 queues a new cost centre; any other id must exist. The pool, if any, is not
        /// updated.
        /// </summary>
        public void Salva(CentroDeCustoBO centroDeCusto)
        {
            var tabela = Db.GetTable<CentroDeCustoEntity>();
            CentroDeCustoEntity entity;
            if (centroDeCusto.Id == 0)
            {
                entity = new CentroDeCustoEntity();
                adapta(centroDeCusto, entity);
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<CentroDeCustoEntity>().Where(c => c.Id == centroDeCusto.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception(string.Format("Centro de custos {0} não encontrado!", centroDeCusto.Id));
                }
                adapta(centroDeCusto, entity);
            }
            // This subscription tells the business object about changes the context makes to the
            // row on submit.
            entity.PropertyChanged += centroDeCusto.EntityChanged;
        }

        private void adapta(CentroDeCustoBO bo, CentroDeCustoEntity entity)
        {
            entity.Nome = bo.Nome;
            entity.Tipo = bo.Tipo;
            entity.Ativo = bo.Ativo;
            entity.IdUnidade = bo.IdUnidade;
            entity.IdUnidadeDeMedida = bo.IdUnidadeDeMedida;
            entity.Capacidade = bo.Capacidade;
            entity.QuantidadeProduzida = bo.QuantidadeProduzida;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
