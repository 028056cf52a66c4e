using Domain.Packing;

namespace Domain.interfaces
{
    public interface IExpedicaoPackingRepository
    {
        /// <summary>
        /// The shipment with the ids of its pallets; null when no shipment has this id.
        /// </summary>
        ExpedicaoPackingBO ConsultaExpedicao(int idExpedicao);

        /// <summary>
        /// Saves the shipment and replaces its pallets: Id 0 queues a new shipment, any other id
        /// must exist.
        /// </summary>
        void SalvaExpedicao(ExpedicaoPackingBO expedicao);
    }
}
