/*
 * Reads units of measure as business objects, either one by id or all of them, through one shared
 * projection.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Estoques;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Units of measure (read only).
    /// </summary>
    public class UnidadeDeMedidaRepository : RepositoryBase, IUnidadeDeMedidaRepository
    {
        /// <summary>
        /// Deferred; each caller's filter or ToList runs it as one query.
        /// </summary>
        private IQueryable<UnidadeDeMedidaBO> QueryUnidades
        {
            get
            {
                return Db.GetTable<UnidadeDeMedidaEntity>().Select(unidade => new UnidadeDeMedidaBO
                {
                    Abreviatura = unidade.Abreviatura,
                    Id = unidade.Id,
                    IdUnidadeBasica = unidade.IdUnidadeBasica,
                    IsAtiva = unidade.IsAtiva,
                    Multiplo = unidade.Multiplo,
                    FatorDeConversaoParaKg = unidade.FatorDeConversaoParaKg,
                    Nome = unidade.Nome,
                    TimeStamp = unidade.TimeStamp
                });
            }
        }

        public UnidadeDeMedidaBO ConsultaUnidade(int idUnidade)
        {
            // Returns null when no unit has this id.
            return QueryUnidades.FirstOrDefault(u => u.Id == idUnidade);
        }

        public List<UnidadeDeMedidaBO> ListaUnidades()
        {
            // Lists all units, both active and inactive, with no ordering imposed.
            return QueryUnidades.ToList();
        }
    }
}
