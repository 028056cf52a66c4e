/*
 * Reads lot rows as LoteDeAnimaisBO through a deferred projection and looks them up by Id or by a
 * set of IdLocal values. Inserts, updates and deletes are queued on the Db table. A new lot takes
 * its Id from IdProvider before its fields are copied, so the BO already carries that Id when the
 * insert is queued.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Domain.interfaces;
using Domain.ContabilidadeGerencial;
using DataAccess.Entity;

namespace DataAccess.Repository {
    public class LoteDeAnimaisRepository: RepositoryBase, ILoteDeAnimaisRepository {
        /// <summary>
        /// Public and deferred, so callers can add filters that still run in the database.
        /// </summary>
        public IQueryable<LoteDeAnimaisBO> QueryLotes {
            get {
                var query = from lote in Db.GetTable<LoteDeAnimaisEntity>()
                            select new LoteDeAnimaisBO {
                                Id = lote.Id,
                                IdLocal = lote.IdLocal,
                                Numero = lote.Numero,
                                TimeStamp = lote.TimeStamp
                            };
                return query;
            }
        }

        public LoteDeAnimaisBO ConsultaLote(int idLote) {
            var query = QueryLotes.Where(l => l.Id == idLote);
            return query.FirstOrDefault();
        }

        public List<LoteDeAnimaisBO> ListaLotes(IEnumerable<int> idsLocais) {
            // Keeps lots whose IdLocal is in idsLocais. For example, locals {1, 2} match lots of
            // local 1 or local 2. The sequence is read when the query runs.
            var query = QueryLotes.Where(l => idsLocais.Contains(l.IdLocal));
            return query.ToList();
        }

        public void SalvaLote(LoteDeAnimaisBO lote) {
            if (lote.Id == 0) {
                var entity = new LoteDeAnimaisEntity();
                // The Id is assigned before adapta, so the entity and the BO hold the same value.
                lote.Id = this.IdProvider.NextId<LoteDeAnimaisEntity>();
                adapta(lote, entity);
                entity.PropertyChanged += lote.EntityChanged;
                Db.GetTable<LoteDeAnimaisEntity>().InsertOnSubmit(entity);
            } else {
                var entity = Db.GetTable<LoteDeAnimaisEntity>().Cast<LoteDeAnimaisEntity>().Where(l => l.Id == lote.Id).FirstOrDefault();
                if (entity == null) {
                    throw new Exception(string.Format("Lote {0} não encontrado!", lote.Id));
                }
                adapta(lote, entity);
                entity.PropertyChanged += lote.EntityChanged;
            }
        }

        public void ExcluiLote(int idLote) {
            // Update and delete both look up the tracked entity first and throw if the Id has no
            // row, so nothing is queued for a missing lot.
            var entity = Db.GetTable<LoteDeAnimaisEntity>().Cast<LoteDeAnimaisEntity>().Where(l => l.Id == idLote).FirstOrDefault();
            if (entity == null) {
                throw new Exception(string.Format("Lote {0} não encontrado!", idLote));
            }
            Db.GetTable<LoteDeAnimaisEntity>().DeleteOnSubmit(entity);
        }

        private void adapta(LoteDeAnimaisBO bo, LoteDeAnimaisEntity entity) {
            entity.Id = bo.Id;
            entity.IdLocal = bo.IdLocal;
            entity.Numero = bo.Numero;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
