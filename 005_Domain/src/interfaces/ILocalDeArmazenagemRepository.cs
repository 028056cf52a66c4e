using System.Collections.Generic;
using Domain.Estoques;

namespace Domain.interfaces
{
    public interface ILocalDeArmazenagemRepository
    {
        LocalDeArmazenagemBO ConsultaLocal(int idLocal);

        List<LocalDeArmazenagemBO> ListaLocais();

        /// <summary>
        /// Ids of the locations the user of the unit of work is allowed to work with.
        /// </summary>
        List<int> ListaIdsDosLocaisPermitidos();
    }
}
