using System.Collections.Generic;
using Domain.Frotas;

namespace Domain.interfaces
{
    public interface IOrdemDeServicoFrotasRepository
    {
        /// <summary>
        /// The orders of the ids that exist; unknown ids are left out.
        /// </summary>
        List<OrdemDeServicoFrotasBO> ListaOrdensIdentificadas(List<int> idsOrdens);

        void SalvaOrdem(OrdemDeServicoFrotasBO ordem);
    }

    public interface IEventoDeIntegracaoFrotasRepository
    {
        void SalvaEvento(EventoDeIntegracaoFrotasBO evento);
    }
}
