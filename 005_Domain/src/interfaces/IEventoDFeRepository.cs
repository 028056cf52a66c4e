using System.Collections.Generic;
using System.Linq;
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IEventoDFeRepository
    {
        IQueryable<EventoDFeBO> QueryEventos { get; }

        /// <summary>
        /// The stored events of the recipient among the given NSUs.
        /// </summary>
        List<EventoDFeBO> ListaEventos(string cnpjCpfDestinatario, IEnumerable<string> nsus);

        void SalvaEventos(IEnumerable<EventoDFeBO> eventos);
    }
}
