using System.Collections.Generic;
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IRequisicaoDeCompraRepository
    {
        /// <summary>
        /// The requisition with its items and last version number, or null for an unknown id.
        /// </summary>
        RequisicaoDeCompraBO ConsultaRequisicao(int idRequisicao);

        /// <summary>
        /// The requisitions of the ids that exist; unknown ids are left out.
        /// </summary>
        List<RequisicaoDeCompraBO> ListaRequisicoes(List<int> idsRequisicoes);

        /// <summary>
        /// The requisitions holding any of the items.
        /// </summary>
        List<RequisicaoDeCompraBO> ListaRequisicoesContendo(List<int> idsItens);

        void SalvaRequisicao(RequisicaoDeCompraBO requisicao);

        void SalvaRequisicoes(IEnumerable<RequisicaoDeCompraBO> requisicoes);
    }
}
