/*
 * Static queries for varieties. IsUniqueNome returns true when no other variety, compared by Id,
 * has the same Nome within the same IdCultura, so one name may repeat under different IdCultura
 * values.
 */
using DataAccess.Context;
using DataAccess.Entity;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS1591

namespace DataAccess.DAO
{
    public class VariedadeDAO : GenericDAO<VariedadeEntity>
    {
		#region Funções de Buscas/Filtros

		public static bool IsUniqueNome( VariedadeEntity pVariedade )
        {
            return !(
                    from variedade in WorkingUnit.GetDb().GetTable<VariedadeEntity>()
                    where variedade.Nome == pVariedade.Nome 
                    && variedade.IdCultura == pVariedade.IdCultura
                    && variedade.Id != pVariedade.Id
                    select variedade
            ).Any();
        }

		/// <summary>
		/// AsEnumerable keeps the query deferred: it runs against WorkingUnit's context each time
		/// the result is enumerated.
		/// </summary>
		public static IEnumerable<VariedadeEntity> GetAllByCultura( int idCultura )
        {
            return (
                from variedade in WorkingUnit.GetDb().GetTable<VariedadeEntity>()
                where variedade.IdCultura == idCultura
                select variedade).AsEnumerable();
        }
		#endregion
	}
}
