/*
 * Looks up a country by its ISO code: a deferred query maps each PaisEntity row from Db into a
 * PaisBO, and Consulta filters that query and takes the first match.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;

namespace DataAccess.Repository
{
    public class PaisRepository : RepositoryBase, Domain.interfaces.IPaisRepository
    {
        /// <summary>
        /// Each access builds a new query, and nothing runs until an operator such as
        /// FirstOrDefault executes it.
        /// </summary>
        private IQueryable<PaisBO> QueryPaises
        {
            get
            {
                IQueryable<PaisBO> queryPais = from pais in Db.GetTable<PaisEntity>()
                                               select new PaisBO
                                               {
                                                   Id = pais.Id,
                                                   Nome = pais.Nome,
                                                   CodigoISO = pais.CodigoISO,
                                                   CodigoRFB = pais.CodigoRFB,
                                               };
                return queryPais;
            }
        }

        public PaisBO Consulta(string codigoISO)
        {

            // Gives null when no row matches; with duplicate codes, the first row found wins.
            PaisBO pais = QueryPaises.FirstOrDefault(b => b.CodigoISO == codigoISO);

            return pais;
        }
    }
}
