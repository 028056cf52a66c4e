using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class CustosEstimadosDeProdutosAgricolasReader
    {
        /// <summary>
        /// The estimated costs of the agricultural year and season, ordered by product name.
        /// </summary>
        public List<CustoEstimadoDeProdutoAgricolaDTO> ListaCustos(int idAnoAgricola, string safra)
        {
            return QueryCustos.Where(c => c.IdAnoAgricola == idAnoAgricola && c.Safra == safra)
                              .OrderBy(c => c.NomeProduto)
                              .ToList();
        }
    }
}
