using System.Collections.Generic;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IPalletDaProducaoPackingRepository
    {
        /// <summary>
        /// The pallets of a production order, by pallet number.
        /// </summary>
        List<PalletDaProducaoPackingBO> ListaPalletsDaOrdem(int idOrdem);
    }
}
