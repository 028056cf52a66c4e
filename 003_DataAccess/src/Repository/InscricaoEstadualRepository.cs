using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// The state tax registrations of the companies.
    /// </summary>
    public class InscricaoEstadualRepository : RepositoryBase, IInscricaoEstadualRepository
    {
        /// <summary>
        /// Null until CriaPool is called; while null, Consulta reads from the database.
        /// </summary>
        private Dictionary<int, InscricaoEstadualBO> pool;

        public IQueryable<InscricaoEstadualBO> QueryInscricoes
        {
            get
            {
                return from inscricao in Db.GetTable<InscricaoEstadualEntity>()
                       select new InscricaoEstadualBO
                       {
                           Id = inscricao.Id,
                           TimeStamp = inscricao.TimeStamp,
                           IdEmpresa = inscricao.IdEmpresa,
                           Nome = inscricao.Nome,
                           Numero = inscricao.Numero,
                           Ativa = inscricao.Ativa,
                           IsEmissaoDeNFeHabilitada = inscricao.IsEmissaoDeNFeHabilitada,
                           IsNumeracaoAutomatica = inscricao.IsNumeracaoAutomatica
                       };
            }
        }

        /// <summary>
        /// Loads every registration; afterwards Consulta answers from this snapshot only.
        /// </summary>
        public void CriaPool()
        {
            pool = QueryInscricoes.ToDictionary(i => i.Id);
        }

        /// <summary>
        /// Returns null when no registration has this id.
        /// </summary>
        public InscricaoEstadualBO Consulta(int idInscricaoEstadual)
        {
            if (pool != null)
                return pool.TryGetValue(idInscricaoEstadual, out var inscricao) ? inscricao : null;
            return QueryInscricoes.FirstOrDefault(i => i.Id == idInscricaoEstadual);
        }
    }
}
