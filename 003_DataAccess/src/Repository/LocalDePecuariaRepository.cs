/*
 * Looks up a livestock location by id, mapping only its id, name and version stamp.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Pecuaria;

namespace DataAccess.Repository
{
    public class LocalDePecuariaRepository : RepositoryBase, ILocalDePecuariaRepository
    {
        private IQueryable<LocalDePecuariaBO> QueryLocais
        {
            get
            {
                // Composable query; the filter in Consulta is added to it and runs in the
                // database.
                return from local in Db.GetTable<LocalDePecuariaEntity>()
                       select new LocalDePecuariaBO
                       {
                           Id = local.Id,
                           Nome = local.Nome,
                           TimeStamp = local.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Returns null when no livestock location has this id.
        /// </summary>
        public LocalDePecuariaBO Consulta(int idLocal)
        {
            return QueryLocais.FirstOrDefault(l => l.Id == idLocal);
        }
    }
}
