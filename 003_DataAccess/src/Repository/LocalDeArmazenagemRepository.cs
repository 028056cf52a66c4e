/*
 * Reads storage locations and the ids of the locations the context's current user has permission
 * for. Locations come from one shared projection, filtered by id or listed by name. Permissions
 * come from a separate table keyed by user.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Estoques;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Storage locations (read only) and the ones the user of the unit of work may use.
    /// </summary>
    public class LocalDeArmazenagemRepository : RepositoryBase, ILocalDeArmazenagemRepository
    {
        private IQueryable<LocalDeArmazenagemBO> QueryLocais
        {
            get
            {
                // Shared projection; each caller adds its own filter or order, which runs in the
                // database.
                return Db.GetTable<LocalDeArmazenagemEntity>().Select(local => new LocalDeArmazenagemBO
                {
                    ArmazenaCombustivel = local.ArmazenaCombustivel,
                    ArmazenaInsumos = local.ArmazenaInsumos,
                    Ativo = local.Ativo,
                    Id = local.Id,
                    IdEmpresa = local.IdEmpresa,
                    IdUnidadeDeNegocio = local.IdUnidadeDeNegocio,
                    Nome = local.Nome,
                    TimeStamp = local.TimeStamp
                });
            }
        }

        public LocalDeArmazenagemBO ConsultaLocal(int idLocal)
        {
            // Null when no location has this id.
            return QueryLocais.FirstOrDefault(l => l.Id == idLocal);
        }

        public List<LocalDeArmazenagemBO> ListaLocais()
        {
            // Every location, active or not, ordered by name.
            return QueryLocais.OrderBy(l => l.Nome).ToList();
        }

        public List<int> ListaIdsDosLocaisPermitidos()
        {
            // The user is the one set on the context, not a parameter.
            int idUsuario = Db.IdUsuario;
            // Distinct so that repeated permission rows for one location give its id once; a user
            // with no permissions gets an empty list.
            return Db.GetTable<PermissaoDeLocalDeArmazenagemEntity>()
                     .Where(p => p.IdUsuario == idUsuario)
                     .Select(p => p.IdLocalDeArmazenagem)
                     .Distinct()
                     .ToList();
        }
    }
}
