/*
 * Reads packing houses through a shared projection from PackingHouseEntity rows to PackingHouseBO.
 * ConsultaPackingHouse looks one up by id and returns null when none matches.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class PackingHouseRepository : RepositoryBase, IPackingHouseRepository
    {
        private IQueryable<PackingHouseBO> QueryPackingHouses
        {
            get
            {
                // InscricaoEstadual and IdInscricaoEstadual are both carried over exactly as
                // stored. Nothing here checks that they agree.
                return Db.GetTable<PackingHouseEntity>().Select(packing => new PackingHouseBO
                {
                    Id = packing.Id,
                    TimeStamp = packing.TimeStamp,
                    Nome = packing.Nome,
                    Sigla = packing.Sigla,
                    IdEmpresa = packing.IdEmpresa,
                    IdUnidadeDeNegocio = packing.IdUnidadeDeNegocio,
                    IdCentroDeCustos = packing.IdCentroDeCustos,
                    Ativa = packing.Ativa,
                    InscricaoEstadual = packing.InscricaoEstadual,
                    IdInscricaoEstadual = packing.IdInscricaoEstadual,
                    IdLocalDeArmazenagem = packing.IdLocalDeArmazenagem
                });
            }
        }

        public PackingHouseBO ConsultaPackingHouse(int idPackingHouse)
        {
            return QueryPackingHouses.FirstOrDefault(p => p.Id == idPackingHouse);
        }
    }
}
