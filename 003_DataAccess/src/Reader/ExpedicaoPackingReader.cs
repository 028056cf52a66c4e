/*
 * Loads one shipment in two queries: first its header is projected into ExpedicaoPackingDTO, then,
 * only if it was found, the ids of its pallets.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using System.Linq;

namespace DataAccess.Reader
{
    public class ExpedicaoPackingReader : BasicReader
    {
        /// <summary>
        /// The shipment with its pallets; null when no shipment has this id.
        /// </summary>
        public ExpedicaoPackingDTO ConsultaExpedicao(int idExpedicao)
        {
            var expedicao = Db.GetTable<ExpedicaoPackingEntity>()
                .Where(e => e.Id == idExpedicao)
                .Select(e => new ExpedicaoPackingDTO
                {
                    Id = e.Id,
                    TimeStamp = e.TimeStamp,
                    IdOrdemDeProducao = e.IdOrdemDeProducao,
                    DataDaExpedicao = e.DataDaExpedicao,
                    Observacoes = e.Observacoes
                })
                .FirstOrDefault();
            // Skipping the second query leaves an unknown id as a plain null result.
            if (expedicao != null)
            {
                // The pallet ids come sorted ascending. The list is empty, not null, when the
                // shipment has no items.
                expedicao.IdsPallets = Db.GetTable<ItemDeExpedicaoPackingEntity>()
                    .Where(i => i.IdExpedicao == idExpedicao)
                    .OrderBy(i => i.IdPalletDaProducao)
                    .Select(i => i.IdPalletDaProducao)
                    .ToList();
            }
            return expedicao;
        }
    }
}
