/*
 * Reads the raw-material discard figures of packing production orders. Each discard row is mapped
 * to a DTO holding the order id and its pre-cleaning, harvest and packing discard amounts.
 */
using System.Linq;

using DataAccess.Repository;
using DataAccess.Entity;

using Constants;
using Constants.Constants.Packing;
using DataTransfer.DTO;

using DataAccess.Context;
using Domain.interfaces;

namespace DataAccess.Reader
{
    public class DescarteDeMateriaPrimaPackingReader : BasicReader
    {
        /// <summary>
        /// The table is mapped one-to-one, with no join or filter. Nothing is read until the query
        /// is enumerated.
        /// </summary>
        public IQueryable<DescarteDeMateriaPrimaPackingDTO> QueryDescarte
        {
            get
            {
                return from descarte in Db.GetTable<DescarteDeMateriaPrimaPackingEntity>()

                       select new DescarteDeMateriaPrimaPackingDTO
                       {
                           Id = descarte.Id,
                           IdOrdemDeProducao = descarte.IdOrdemDeProducao,
                           DescartePreLimpeza = descarte.DescartePreLimpeza,
                           DescarteDeColheita = descarte.DescarteDeColheita,
                           DescarteDeEmbalamento = descarte.DescarteDeEmbalamento,
                           TimeStamp = descarte.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Returns the first discard row for order idOrdem, or null when the order has none. No
        /// ordering is given, so if an order has several rows, which one comes back depends on the
        /// database.
        /// </summary>
        public DescarteDeMateriaPrimaPackingDTO ConsultaDescarte(int idOrdem)
        {
            return QueryDescarte.FirstOrDefault(d => d.IdOrdemDeProducao == idOrdem);
        }
    }
}
