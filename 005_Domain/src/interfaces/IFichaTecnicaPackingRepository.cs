using Domain.Packing;

namespace Domain.interfaces
{
    public interface IFichaTecnicaPackingRepository
    {
        /// <summary>
        /// The sheet with its items; null when no sheet has this id.
        /// </summary>
        FichaTecnicaPackingBO ConsultaFicha(int idFicha);
    }
}
