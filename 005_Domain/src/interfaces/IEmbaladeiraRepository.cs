using System.Collections.Generic;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IEmbaladeiraRepository
    {
        /// <summary>
        /// The packers with these ids; an id that does not exist is left out of the list.
        /// </summary>
        List<EmbaladeiraBO> ListaEmbaladeiras(IEnumerable<int> idsEmbaladeiras);
    }
}
