/*
 * Builds a composable query of packer targets with the names of the packer and its packing house,
 * for this reader's other members; nothing runs until it is enumerated.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class MetaDeEmbaladeiraReader
    {
        /// <summary>
        /// Every packer target with the names of the packer and of its packing house.
        /// </summary>
        private IQueryable<MetaDeEmbaladeiraDTO> QueryMetas
        {
            get
            {
                // Both joins are inner, so a target whose packer has no matching row, or whose
                // packer's packing house has none, is left out rather than shown with empty names.
                return from meta in Db.GetTable<MetaDeEmbaladeiraEntity>()
                       join embaladeira in Db.GetTable<EmbaladeiraEntity>() on meta.IdEmbaladeira equals embaladeira.Id
                       join packingHouse in Db.GetTable<PackingHouseEntity>() on embaladeira.IdPackingHouse equals packingHouse.Id
                       select new MetaDeEmbaladeiraDTO
                       {
                           Id = meta.Id,
                           TimeStamp = meta.TimeStamp,
                           IdEmbaladeira = meta.IdEmbaladeira,
                           NomeDaEmbaladeira = embaladeira.Nome,
                           NomeDaPackingHouse = packingHouse.Nome,
                           DataDeReferencia = meta.DataDeReferencia,
                           ProducaoKg = meta.ProducaoKg
                       };
            }
        }
    }
}
