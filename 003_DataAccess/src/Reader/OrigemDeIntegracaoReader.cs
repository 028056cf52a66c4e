/*
 * Reads the integration origins table and maps each row to a DTO holding only its id and name,
 * sorted by name.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class OrigemDeIntegracaoReader : BasicReader
    {
        /// <summary>
        /// Every data origin, by name.
        /// </summary>
        public List<OrigemDeIntegracaoDTO> ListaOrigens()
        {
            // The sort comes before the projection, so it orders by the entity's own name column.
            return Db.GetTable<OrigemDeIntegracaoEntity>().Cast<OrigemDeIntegracaoEntity>().OrderBy(o => o.Nome)
                     .Select(o => new OrigemDeIntegracaoDTO { Id = o.Id, Nome = o.Nome }).ToList();
        }
    }
}
