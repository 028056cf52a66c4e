/*
 * Exposes the packing production targets as a query of DTOs. It also offers two reads built on
 * that query: all targets ordered by start date, and a single target by id.
 */
using Constants.enums ;
using DataAccess.Entity ;
using DataTransfer;
using DataTransfer.DTO ;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class MetaDeProducaoPackingReader : BasicReader
    {
        /// <summary>
        /// The projection stays an IQueryable, so filters and orderings added by callers compose
        /// into the same query.
        /// </summary>
        public IQueryable<MetaDeProducaoPackingDTO> QueryMetasDeProducao
        {
            get
            {
                return Db.GetTable< MetaDeProducaoPackingEntity>()
                    .Select(meta => new MetaDeProducaoPackingDTO() {
                        Id = meta.Id
                        , DataInicial = meta.DataInicial
                        , DataFinal = meta.DataFinal
                        , ProducaoKg = meta.ProducaoKg
                        , TimeStamp = meta.TimeStamp
                    }) ;
            }
        }
        
        public List<MetaDeProducaoPackingDTO> ListaMetasDeProducao()
        {
            return
                QueryMetasDeProducao
                .OrderBy(meta => meta.DataInicial)
                .ToList() ;
        }

        /// <summary>
        /// Returns null when no target has that id.
        /// </summary>
        public MetaDeProducaoPackingDTO ConsultaMetaDeProducao(int idMeta)
        {
            return QueryMetasDeProducao.Where(meta => meta.Id == idMeta)
                .FirstOrDefault() ;
        }
    }
}
