using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;

namespace DataAccess.Repository
{
    /// <summary>
    /// The chart of accounts (read only).
    /// </summary>
    public class ContaContabilRepository : RepositoryBase
    {
        private IQueryable<ContaContabilBO> QueryContas
        {
            get
            {
                return Db.GetTable<ContaContabilEntity>().Select(conta => new ContaContabilBO
                {
                    Id = conta.Id,
                    Nome = conta.Nome,
                    Classificacao = conta.Classificacao,
                    CodigoReduzido = conta.CodigoReduzido,
                    TipoDeCustoVariavel = conta.TipoDeCustoVariavel,
                    TimeStamp = conta.TimeStamp
                });
            }
        }

        /// <summary>
        /// Every account, by classification.
        /// </summary>
        public List<ContaContabilBO> ListaContas()
        {
            return QueryContas.OrderBy(conta => conta.Classificacao).ToList();
        }
    }
}
