using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ControleAgricola;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Reads crops as business objects.
    /// </summary>
    public class CulturaRepository : RepositoryBase, ICulturaRepository
    {
        private IQueryable<CulturaBO> QueryCulturas
        {
            get
            {
                return Db.GetTable<CulturaEntity>().Select(cultura => new CulturaBO()
                {
                    Id = cultura.Id,
                    Nome = cultura.Nome,
                    IdContaCmv = cultura.IdContaCmv,
                    IdContaCulturasEmFormacao = cultura.IdContaCulturasEmFormacao,
                    TimeStamp = cultura.TimeStamp
                });
            }
        }

        /// <summary>
        /// Returns null when no crop has this id.
        /// </summary>
        public CulturaBO Consulta(int idCultura)
        {
            return QueryCulturas.FirstOrDefault(c => c.Id == idCultura);
        }

        /// <summary>
        /// Every crop, active or not.
        /// </summary>
        public List<CulturaBO> Lista()
        {
            return QueryCulturas.ToList();
        }
    }
}
