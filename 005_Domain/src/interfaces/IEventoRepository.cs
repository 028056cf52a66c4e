using System.Collections.Generic;
using Domain.Evento;

namespace Domain.interfaces
{
    /// <summary>
    /// Stock card events (changes of balance or average cost found by FichaDeEstoqueBO.Recalcula),
    /// saved in the transaction of the movements that caused them.
    /// </summary>
    public interface IEventoRepository
    {
        /// <summary>
        /// Queues the events for insertion; SubmitChanges gives them their Id.
        /// </summary>
        void SalvaEventos(IEnumerable<EventoBO> eventos);
    }
}
