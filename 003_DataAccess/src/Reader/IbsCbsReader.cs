/*
 * Looks up tax records in QueryIbsCbs by origin name and origin id: Consulta returns the first
 * match or null, and Lista returns the records of one origin whose id is in the given set.
 */
using DataTransfer.DTO.IbsCbsIsDTO;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class IbsCbsReader : BasicReader
    {
        public IbsCbsDTO Consulta(string origem, int idOrigem)
        {
            return QueryIbsCbs.FirstOrDefault(i => i.Origem == origem && i.IdOrigem == idOrigem);
        }

        public List<IbsCbsDTO> Lista(string origem, IEnumerable<int> idsOrigens)
        {
            return QueryIbsCbs.Where(i => i.Origem == origem && idsOrigens.Contains(i.IdOrigem)).ToList();
        }
    }
}
