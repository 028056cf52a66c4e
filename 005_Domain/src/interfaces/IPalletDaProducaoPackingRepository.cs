using System.Collections.Generic;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IPalletDaProducaoPackingRepository
    {
        /// <summary>
        /// The pallet without its boxes; null when no pallet has this id.
        /// </summary>
        PalletDaProducaoPackingBO ConsultaPalletDaProducao(int idPallet);

        /// <summary>
        /// The pallets of a production order, by pallet number.
        /// </summary>
        List<PalletDaProducaoPackingBO> ListaPalletsDaOrdem(int idOrdem);

        /// <summary>
        /// The boxes a packer scanned, on any pallet.
        /// </summary>
        List<PalletDaProducaoPackingBO.CaixaBO> ListaCaixasDeEmbaladeira(int idEmbaladeira);

        /// <summary>
        /// Saves the pallet's own columns (not its boxes): Id 0 queues a new pallet, any other id
        /// must exist.
        /// </summary>
        void SalvaPalletDaProducaoCabecalho(PalletDaProducaoPackingBO pallet);

        void SalvaPalletsDaProducaoCabecalho(IEnumerable<PalletDaProducaoPackingBO> pallets);
    }
}
