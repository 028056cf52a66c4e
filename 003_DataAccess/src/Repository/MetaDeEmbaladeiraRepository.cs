/*
 * Reads and writes MetaDeEmbaladeira rows as MetaDeEmbaladeiraBO objects. Each row holds an
 * IdEmbaladeira, a reference date and ProducaoKg. Reads go through a deferred projection, filtered
 * either by meta Ids or by IdEmbaladeira values within an inclusive date range. Saves work on a
 * whole batch and fetch all existing rows in one query before updating them. Deletes check that
 * every requested Id exists before queueing any removal.
 */
using System;
using System.Collections.Generic;
using Domain.Packing;
using Domain.interfaces;
using System.Linq;
using System.Data.Linq;
using DataAccess.Entity;
using Domain;

namespace DataAccess.Repository {
    public class MetaDeEmbaladeiraRepository: RepositoryBase, IMetaDeEmbaladeiraRepository {
        public IQueryable<MetaDeEmbaladeiraBO> QueryMetasDeEmbaladeiras {
            get {
                var query = from meta in Db.GetTable<MetaDeEmbaladeiraEntity>()
                            select new MetaDeEmbaladeiraBO() {
                                Id = meta.Id,
                                TimeStamp = meta.TimeStamp,
                                IdEmbaladeira = meta.IdEmbaladeira,
                                DataDeReferencia = meta.DataDeReferencia,
                                ProducaoKg = meta.ProducaoKg
                            };
                return query;
            }
        }

        public List<MetaDeEmbaladeiraBO> ListaMetas(IEnumerable<int> idsMetas) {
            var ids = idsMetas.ToList();
            return QueryMetasDeEmbaladeiras.Where(m => ids.Contains(m.Id)).ToList();
        }

        public List<MetaDeEmbaladeiraBO> ListaMetas(IEnumerable<int> idsEmbaladeiras, DateTime dataInicial, DateTime dataFinal) {
            // Both bounds are cut to their date and are inclusive. A dataFinal with a time of
            // 18:00 still matches metas of that day, because adapta stores reference dates at
            // midnight.
            var ids = idsEmbaladeiras.ToList();
            return
                QueryMetasDeEmbaladeiras
                    .Where(
                        m =>
                        ids.Contains(m.IdEmbaladeira) &&
                        m.DataDeReferencia >= dataInicial.Date &&
                        m.DataDeReferencia <= dataFinal.Date
                    ).ToList();
        }

        public void SalvaMetas(IEnumerable<MetaDeEmbaladeiraBO> metas) {
            var metasEntities =  Db.GetTable<MetaDeEmbaladeiraEntity>();
            var metasComId = metas.Where(m => m.Id != 0).ToList();

            var idsExistentes = 
                metasComId
                .Select(m => m.Id)
                .ToList();

            // One query fetches all existing rows keyed by Id. When there are no non-zero Ids, the
            // query is skipped and an empty dictionary is used.
            var existentes = 
                idsExistentes.Any() ?
                    metasEntities.Where(e => idsExistentes.Contains(e.Id)).ToDictionary(e => e.Id) :
                    new Dictionary<int, MetaDeEmbaladeiraEntity>();

            foreach (var meta in metas) {
                if (meta.Id == 0) {
                    var metaEntity = new MetaDeEmbaladeiraEntity();
                    adapta(meta, metaEntity);
                    metaEntity.PropertyChanged += meta.EntityChanged;
                    metasEntities.InsertOnSubmit(metaEntity);
                } else {
                    MetaDeEmbaladeiraEntity metaEntity;
                    // An Id with no row stops the loop with an exception. Metas earlier in the
                    // loop have already been copied onto entities or queued for insert by then.
                    if (!existentes.TryGetValue(meta.Id, out metaEntity)) {
                        throw new Exception("Meta da embaladeira não encontrada!");
                    }
                    adapta(meta, metaEntity);
                    metaEntity.PropertyChanged += meta.EntityChanged;
                }
            }
        }

        public void ExcluiMetas(IEnumerable<int> idsMetas) {
            var ids = idsMetas.ToList();
            var metasEntities = Db.GetTable<MetaDeEmbaladeiraEntity>();

            var metas = 
                metasEntities.Where(
                    e => ids.Contains(e.Id)
                ).ToList();

            // Duplicate Ids are ignored in this check. For Ids [4, 4, 9], two rows are needed, so
            // finding only row 4 gives 1 against 2 and throws before anything is queued.
            if (metas.Count != ids.Distinct().Count()) {
                throw new Exception("Metas das embaladeiras não encontradas!");
            }

            metasEntities.DeleteAllOnSubmit(metas);
        }

        private void adapta(MetaDeEmbaladeiraBO bo, MetaDeEmbaladeiraEntity entity) {
            // A zero Id is not copied, so a new entity keeps its own default Id.
            if (bo.Id != 0) {
                entity.Id = bo.Id;
            }
            entity.IdEmbaladeira = bo.IdEmbaladeira;
            // Dropping the time means a value at 14:30 is stored as midnight of the same day,
            // which the date-range ListaMetas relies on.
            entity.DataDeReferencia = bo.DataDeReferencia.Date;
            entity.ProducaoKg = bo.ProducaoKg;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
