/*
 * Reads animal lots joined to their livestock location. One private composed query feeds lookup by
 * id, lookup by location and number, and the list for a location. Each method narrows that query,
 * and the database runs it when FirstOrDefault or ToList is called.
 */
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Helpers;
using Domain.interfaces;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class LoteDeAnimaisReader: BasicReader
    {
        /// <summary>
        /// The inner join drops lots whose IdLocal has no matching location, so such lots are never
        /// returned by any method here. The property builds a fresh deferred query on each access.
        /// </summary>
        private IQueryable<LoteDeAnimaisDTO> QueryLotes => from lote in Db.GetTable<LoteDeAnimaisEntity>()
                                                           join localDePecuaria in Db.GetTable<LocalDePecuariaEntity>()
                                                               on lote.IdLocal equals localDePecuaria.Id
                                                           select new LoteDeAnimaisDTO()
                                                           {
                                                               Id = lote.Id,
                                                               IdLocal = lote.IdLocal,
                                                               NomeDoLocal = localDePecuaria.Nome,
                                                               Numero = lote.Numero,
                                                               TimeStamp = lote.TimeStamp,
                                                           };

        /// <summary>
        /// Returns null when no lot with that id passes the join.
        /// </summary>
        public LoteDeAnimaisDTO ConsultaLote(int idLote)
        {
            return QueryLotes
                .Where(lote => lote.Id == idLote)
                .OrderBy(lote => lote.Numero)
                .FirstOrDefault();
        }

        /// <summary>
        /// Matches the number ignoring case and surrounding spaces, so " l-07 " finds "L-07". It
        /// returns null when nothing matches.
        /// </summary>
        public LoteDeAnimaisDTO ConsultaLote(int idLocal, string numero)
        {
            return QueryLotes
                .Where(lote => (lote.IdLocal == idLocal) && (lote.Numero.Trim().ToUpper() == numero.Trim().ToUpper()))
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns an empty list for a location with no lots, ordered by number as a string.
        /// </summary>
        public List<LoteDeAnimaisDTO> ListaLotesDoLocal(int idLocal)
        {
            return QueryLotes
                .Where(lote => lote.IdLocal == idLocal)
                .OrderBy(lote => lote.Numero)
                .ToList();
        }
    }
}
