using System.Collections.Generic;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IFichaTecnicaPackingRepository
    {
        /// <summary>
        /// The sheet with its items; null when no sheet has this id.
        /// </summary>
        FichaTecnicaPackingBO ConsultaFicha(int idFicha);

        /// <summary>
        /// The sheets with these ids, with their items; an id that does not exist is left out.
        /// </summary>
        List<FichaTecnicaPackingBO> ListaFichas(IEnumerable<int> idsFichas);

        /// <summary>
        /// Saves the sheet and its items: Id 0 queues a new sheet, any other id must exist; items
        /// no longer on the sheet are deleted.
        /// </summary>
        void SalvaFicha(FichaTecnicaPackingBO ficha);

        /// <summary>
        /// Queues the delete of the sheet and its items; an id that does not exist is refused.
        /// </summary>
        void ExcluiFicha(int idFicha);
    }
}
