/*
 * Maps packing-house rows to DTOs and serves them either as a name-sorted list or as a single
 * record looked up by id. Both public methods start from the same projected query. They only add
 * an ordering or a filter before running it.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using System.Linq;
using System.Collections.Generic;

namespace DataAccess.Reader
{
    public class PackingHouseReader : BasicReader
    {

        /// <summary>
        /// The query is rebuilt on each get and is not run here. Callers can still add filters or
        /// orderings before calling ToList or FirstOrDefault.
        /// </summary>
        public IQueryable<PackingHouseDTO> QueryPackingHouses
        {
            get
            {
                return Db.GetTable<PackingHouseEntity>()
                    .Select(packing => new PackingHouseDTO
                    {
                        Id = packing.Id,
                        Nome = packing.Nome,
                        IdEmpresa = packing.IdEmpresa,
                        IdCentroDeCustos = packing.IdCentroDeCustos,
                        IdUnidadeDeNegocio = packing.IdUnidadeDeNegocio,
                        Ativa = packing.Ativa,
                        InscricaoEstadual = packing.InscricaoEstadual,
                        IdInscricaoEstadual = packing.IdInscricaoEstadual,
                        IdLocalDeArmazenagem = packing.IdLocalDeArmazenagem,
                        Sigla = packing.Sigla,
                        TimeStamp = packing.TimeStamp
                    });
            }
        }

        public List<PackingHouseDTO> ListaPackingHouses()
        {
            // Sorts by the projected Nome, so the list comes back in alphabetical order by name.
            return QueryPackingHouses.OrderBy(packing => packing.Nome).ToList();
        }

        public PackingHouseDTO ConsultaPacking(int idPacking)
        {
            // Returns the default value when no packing house has the given id.
            return QueryPackingHouses.Where(packing => packing.Id == idPacking).FirstOrDefault();
        }
    }
}
