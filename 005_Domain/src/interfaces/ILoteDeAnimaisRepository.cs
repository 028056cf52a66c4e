/*
 * Handles animal lots: a composable IQueryable, lookup and delete by lot id, and save. ListaLotes
 * takes location ids rather than lot ids.
 */
using System.Collections.Generic;
using System.Linq;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface ILoteDeAnimaisRepository
    {
        IQueryable<LoteDeAnimaisBO> QueryLotes { get; }

        LoteDeAnimaisBO ConsultaLote(int idLote);

        List<LoteDeAnimaisBO> ListaLotes(IEnumerable<int> idsLocais);

        void SalvaLote(LoteDeAnimaisBO lote);

        void ExcluiLote(int idLote);
    }
}
