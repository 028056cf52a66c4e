/*
 * Gives currencies as a projection that callers can filter further, and as a full list sorted by
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class MoedaReader : BasicReader
    {
        /// <summary>
        /// Runs only when enumerated, so any filter a caller adds goes into the same database
        /// query.
        /// </summary>
        public IQueryable<MoedaDTO> QueryMoedas
        {
            get
            {
                return this.Db.GetTable<MoedaEntity>()
                    .Select(m => new MoedaDTO { Id = m.Id, Nome = m.Nome, Simbolo = m.Simbolo });
            }
        }

        /// <summary>
        /// Every currency, the real included, by name.
        /// </summary>
        public List<MoedaDTO> ListaMoedas()
        {
            return QueryMoedas.OrderBy(m => m.Nome).ToList();
        }
    }
}
