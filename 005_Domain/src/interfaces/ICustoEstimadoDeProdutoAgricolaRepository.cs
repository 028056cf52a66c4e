/*
 * Lists estimated farm-product costs filtered by agricultural year and safra, and saves a batch of
 * them.
 */
using System.Collections.Generic;
using Domain.Graos;

namespace Domain.interfaces
{
    public interface ICustoEstimadoDeProdutoAgricolaRepository
    {
        List<CustoEstimadoDeProdutoAgricolaBO> ListaCustos(int idAnoAgricola, string safra);

        void SalvaCustos(IEnumerable<CustoEstimadoDeProdutoAgricolaBO> custos);
    }
}
