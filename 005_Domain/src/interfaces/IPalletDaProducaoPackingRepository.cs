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

        /// <summary>
        /// The pallets with these ids, without their boxes.
        /// </summary>
        List<PalletDaProducaoPackingBO> ListaPalletsDaProducao(List<int> idsPallets);

        /// <summary>
        /// The pallets of an order that have boxes, each with its detailed boxes.
        /// </summary>
        List<PalletDaProducaoPackingBO> ListaPalletsDaOrdemComCaixas(int idOrdem);

        /// <summary>
        /// The stored boxes among these ids, on whatever pallet they are.
        /// </summary>
        List<PalletDaProducaoPackingBO.CaixaBO> ListaCaixas(List<int> idsCaixas);

        /// <summary>
        /// Saves the pallet's columns and replaces its stored boxes by CaixasDetalhadas.
        /// </summary>
        void SalvaPalletDaProducaoDetalhado(PalletDaProducaoPackingBO pallet);

        void ExcluiCaixasDoPallet(int idPallet);

        void ExcluiPalletDaProducao(int idPallet);

        /// <summary>
        /// Reserves the next box ids (boxes take their key from the program, not the database).
        /// </summary>
        List<int> GeraIdsDeNovasCaixas(int numeroDeIds);
    }
}
