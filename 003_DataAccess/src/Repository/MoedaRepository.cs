/*
 * Reads a currency by id through QueryMoedas, a MoedaBO projection that each caller composes
 * before the query runs.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Currencies (read only).
    /// </summary>
    public class MoedaRepository : RepositoryBase, IMoedaRepository
    {
        private IQueryable<MoedaBO> QueryMoedas
        {
            get
            {
                return Db.GetTable<MoedaEntity>().Select(moeda => new MoedaBO
                {
                    Id = moeda.Id,
                    Nome = moeda.Nome,
                    Simbolo = moeda.Simbolo,
                    TimeStamp = moeda.TimeStamp
                });
            }
        }

        public MoedaBO ConsultaMoeda(int idMoeda)
        {
            // Null when no currency has this id.
            return QueryMoedas.FirstOrDefault(m => m.Id == idMoeda);
        }
    }
}
