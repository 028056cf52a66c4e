using System.Collections.Generic;
using DataTransfer.DTO;
using Domain.Graos;

namespace Domain.interfaces
{
    public interface IRomaneioRepository
    {
        /// <summary>
        /// The stored slips that may clash with the documents of a slip being entered: the same
        /// state registration with the same origin slip or invoice, or the same client or
        /// destination location with the same destination slip or invoice.
        /// </summary>
        List<RomaneioBO> ListaRomaneiosCoincidentes(DocumentosDeRomaneioDTO documentos);

        void ExcluiRomaneio(int idRomaneio);
    }
}
