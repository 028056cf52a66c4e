using System.Collections.Generic;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IOrdemDeProducaoPackingRepository
    {
        /// <summary>
        /// The order with the ids of its outgoing invoices; null when no order has this id.
        /// </summary>
        OrdemDeProducaoPackingBO ConsultaOrdem(int idOrdem);

        List<OrdemDeProducaoPackingBO> ListaOrdens(List<int> idsOrdens);

        /// <summary>
        /// The orders that use the technical sheet in any of their three sheet slots.
        /// </summary>
        List<OrdemDeProducaoPackingBO> OrdensDeFicha(int idFicha);

        /// <summary>
        /// Saves the order's own columns (not its invoices): Id 0 queues a new order, any other id
        /// must exist.
        /// </summary>
        void SalvaOrdem(OrdemDeProducaoPackingBO ordem);

        /// <summary>
        /// Replaces the order's outgoing invoice links by IdsNotasFiscaisDeSaida.
        /// </summary>
        void SalvaRelacaoNotasFiscaisDeSaida(OrdemDeProducaoPackingBO ordem);

        /// <summary>
        /// Deletes the orders and their invoice links; refused for an order that has pallets or
        /// raw material intakes.
        /// </summary>
        void ExcluiOrdens(List<int> idsOrdens);
    }
}
