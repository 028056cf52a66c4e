/*
 * Lists storage costs either by their ids or by storage location and stock item, and saves a batch
 * of them in one call.
 */
using System.Collections.Generic;
using Domain.Graos;

namespace Domain.interfaces
{
    public interface ICustoDeArmazenagemRepository
    {
        List<CustoDeArmazenagemBO> ListaCustos(IEnumerable<int> idsCustos);

        List<CustoDeArmazenagemBO> ListaCustos(int idLocalDeArmazenagem, int idItemDeEstoque);

        void SalvaCustos(IEnumerable<CustoDeArmazenagemBO> custos);
    }
}
