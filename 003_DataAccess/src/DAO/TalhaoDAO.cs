using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using Domain.entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// Plots of the farms (legacy mapping), read on the current unit of work.
    /// </summary>
    public class TalhaoDAO : GenericDAO<Talhao>
    {
        public List<Talhao> Lista()
        {
            return WorkingUnit.GetDb().GetTable<Talhao>().ToList();
        }

        /// <summary>
        /// The plots of a farm in an agricultural year.
        /// </summary>
        public List<Talhao> Lista(int idFazenda, int idAnoAgricola)
        {
            return WorkingUnit.GetDb().GetTable<Talhao>()
                              .Where(t => t.IdFazenda == idFazenda && t.IdAnoAgricola == idAnoAgricola)
                              .ToList();
        }
    }
}
