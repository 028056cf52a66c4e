/*
 * Looks up the transport bill recorded for a source document, given the source's text kind and id.
 * When several match, the one with the lowest id is returned, and null comes back when none match.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ConhecimentoDeTransporteReader : BasicReader
    {
        /// <summary>
        /// The bill of lading that carried the document, or null.
        /// </summary>
        public ConhecimentoDeTransporteDTO ConsultaConhecimento(string origem, int idOrigem)
        {
            return Db.GetTable<ConhecimentoDeTransporteEntity>().Cast<ConhecimentoDeTransporteEntity>()
                     .Where(c => c.Origem == origem && c.IdOrigem == idOrigem)
                     .OrderBy(c => c.Id)
                     .Select(c => new ConhecimentoDeTransporteDTO { Id = c.Id, IdAnoAgricola = c.IdAnoAgricola, Origem = c.Origem, IdOrigem = c.IdOrigem, TimeStamp = c.TimeStamp })
                     .FirstOrDefault();
        }
    }
}
