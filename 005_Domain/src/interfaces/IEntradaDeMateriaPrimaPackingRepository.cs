using Domain.Packing;

namespace Domain.interfaces
{
    public interface IEntradaDeMateriaPrimaPackingRepository
    {
        /// <summary>
        /// Null when no intake has this id.
        /// </summary>
        EntradaDeMateriaPrimaPackingBO ConsultaEntrada(int idEntrada);

        /// <summary>
        /// Id 0 queues a new intake, any other id must exist.
        /// </summary>
        void SalvaEntrada(EntradaDeMateriaPrimaPackingBO entrada);

        void ExcluiEntrada(int idEntrada);
    }
}
