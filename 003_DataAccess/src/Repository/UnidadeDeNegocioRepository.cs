/*
 * Reads business units as business objects, and lists the units a user is granted through the
 * access permission table.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class UnidadeDeNegocioRepository : RepositoryBase, IUnidadeDeNegocioRepository
    {
        /// <summary>
        /// A deferred projection, so ConsultaUnidade's filter runs in SQL.
        /// </summary>
        private IQueryable<UnidadeDeNegocioBO> QueryUnidades
        {
            get
            {
                return from unidade in Db.GetTable<UnidadeDeNegocioEntity>()
                       select new UnidadeDeNegocioBO
                       {
                           Id = unidade.Id,
                           Nome = unidade.Nome,
                           IdUnidadeMae = unidade.IdUnidadeMae,
                           Ativa = unidade.Ativa,
                           TimeStamp = unidade.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Returns null when no business unit has this id.
        /// </summary>
        public UnidadeDeNegocioBO ConsultaUnidade(int idUnidade)
        {
            return QueryUnidades.FirstOrDefault(u => u.Id == idUnidade);
        }

        /// <summary>
        /// The ids of the business units the user may act for.
        /// </summary>
        public List<int> ListaIdsDasUnidadesPermitidas(int idUsuario)
        {
            // Distinct, so a unit granted by more than one permission row appears only once. A
            // user with no rows gets an empty list.
            return Db.GetTable<PermissaoDeAcessoAUnidadeDeNegocioEntity>()
                     .Where(p => p.IdUsuario == idUsuario)
                     .Select(p => p.IdUnidadeDeNegocio)
                     .Distinct()
                     .ToList();
        }
    }
}
