/*
 * Loads one user's authorizations to post outside the allowed period into an in-memory pool keyed
 * by user id.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class AutorizacaoDeLancamentoForaDoPrazoRepository : RepositoryBase, IAutorizacaoDeLancamentoForaDoPrazoRepository
    {
        /// <summary>
        /// Authorizations of the users CriaPool has run for, by user, kept for the life of the
        /// repository.
        /// </summary>
        private readonly Dictionary<int, List<AutorizacaoDeLancamentoForaDoPrazoBO>> pool = new Dictionary<int, List<AutorizacaoDeLancamentoForaDoPrazoBO>>();

        /// <summary>
        /// Runs the query at once and replaces any list the user already has, so calling it again
        /// reloads that user. A user with no authorization gets an empty list, not a missing key.
        /// </summary>
        public void CriaPool(int idUsuario)
        {
            pool[idUsuario] = (from autorizacao in Db.GetTable<AutorizacaoDeLancamentoForaDoPrazoEntity>()
                               where autorizacao.IdUsuario == idUsuario
                               select new AutorizacaoDeLancamentoForaDoPrazoBO
                               {
                                   Id = autorizacao.Id,
                                   IdUsuario = autorizacao.IdUsuario,
                                   DataInicial = autorizacao.DataInicial,
                                   DataFinal = autorizacao.DataFinal,
                                   TimeStamp = autorizacao.TimeStamp
                               }).ToList();
        }
    }
}
