/*
 * Reads the packers through one query joined to their packing house. The list and lookup methods
 * only add a sort or an id filter before running it.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reads the packers with the name of their packing house.
    /// </summary>
    public class EmbaladeiraReader : BasicReader
    {
        private IQueryable<EmbaladeiraDTO> QueryEmbaladeiras
        {
            get
            {
                // A left join, so a packer without a packing house still appears with
                // NomeDaPackingHouse null.
                return from embaladeira in Db.GetTable<EmbaladeiraEntity>()
                       join packing in Db.GetTable<PackingHouseEntity>() on embaladeira.IdPackingHouse equals packing.Id into packings
                       from packing in packings.DefaultIfEmpty()
                       select new EmbaladeiraDTO
                       {
                           Id = embaladeira.Id,
                           TimeStamp = embaladeira.TimeStamp,
                           Nome = embaladeira.Nome,
                           IdPackingHouse = embaladeira.IdPackingHouse,
                           NomeDaPackingHouse = packing.Nome,
                           IdFuncionario = embaladeira.IdFuncionario
                       };
            }
        }

        /// <summary>
        /// All packers, by name.
        /// </summary>
        public List<EmbaladeiraDTO> ListaEmbaladeiras()
        {
            return QueryEmbaladeiras.OrderBy(e => e.Nome).ToList();
        }

        /// <summary>
        /// Null when no packer has this id.
        /// </summary>
        public EmbaladeiraDTO ConsultaEmbaladeira(int idEmbaladeira)
        {
            // The predicate is applied in the database, and only the first match is fetched.
            return QueryEmbaladeiras.FirstOrDefault(e => e.Id == idEmbaladeira);
        }
    }
}
