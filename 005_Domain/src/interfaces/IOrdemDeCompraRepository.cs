using System.Collections.Generic;
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IOrdemDeCompraRepository
    {
        /// <summary>
        /// The order with its items, or null for an unknown id.
        /// </summary>
        OrdemDeCompraBO Consulta(int idOrdem);

        /// <summary>
        /// The orders of the ids that exist, with their items; unknown ids are left out.
        /// </summary>
        List<OrdemDeCompraBO> ListaOrdens(List<int> idsOrdens);

        /// <summary>
        /// An item of an order, or null.
        /// </summary>
        OrdemDeCompraBO.ItemBO ConsultaItem(int idItem);

        void Salva(OrdemDeCompraBO ordem);

        void Salva(IEnumerable<OrdemDeCompraBO> ordens);

        /// <summary>
        /// Queues the deletion of the order and its items; an order a supplier invoice delivers is
        /// refused.
        /// </summary>
        void ExcluiOrdem(int idOrdem);
    }
}
