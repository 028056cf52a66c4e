/*
 * Reads one group of stock items by id as a business object, or null when no group has that id.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Estoques;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Groups of stock items (read only).
    /// </summary>
    public class GrupoDeEstoqueRepository : RepositoryBase, IGrupoDeEstoqueRepository
    {
        public GrupoDeEstoqueBO Consulta(int idGrupo)
        {
            // Filtering before the projection keeps the lookup to a single row in the query.
            return Db.GetTable<GrupoDeEstoqueEntity>().Where(g => g.Id == idGrupo).Select(grupo => new GrupoDeEstoqueBO
            {
                Id = grupo.Id,
                IdContaContabil = grupo.IdContaContabil,
                IdCustoDespesa = grupo.IdCustoDespesa,
                Nome = grupo.Nome,
                TimeStamp = grupo.TimeStamp
            }).FirstOrDefault();
        }
    }
}
