/*
 * Exposes packing delivery confirmations as an IQueryable for callers to compose queries on, plus
 * reading, saving and deleting one by id.
 */
using System.Linq;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IConfirmacaoDeEntregaPackingRepository
    {
        IQueryable<ConfirmacaoDeEntregaPackingBO> QueryConfirmacoes { get; }

        ConfirmacaoDeEntregaPackingBO ConsultaConfirmacaoDeEntrega(int idConfirmacao);

        void SalvaConfirmacaoDeEntrega(ConfirmacaoDeEntregaPackingBO confirmacao);

        void ExcluiConfirmacao(int idConfirmacao);
    }
}
