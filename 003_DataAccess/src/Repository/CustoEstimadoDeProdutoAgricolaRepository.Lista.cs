using System.Collections.Generic;
using System.Linq;
using Domain.Graos;

namespace DataAccess.Repository
{
    public partial class CustoEstimadoDeProdutoAgricolaRepository
    {
        /// <summary>
        /// The costs of every product for the agricultural year and season, read from the
        /// database (the pool is not consulted, since this is what builds it).
        /// </summary>
        public List<CustoEstimadoDeProdutoAgricolaBO> ListaCustos(int idAnoAgricola, string safra)
        {
            return QueryCustos.Where(c => c.IdAnoAgricola == idAnoAgricola && c.Safra == safra).ToList();
        }
    }
}
