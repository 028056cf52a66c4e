using System.Collections.Generic;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IEmbaladeiraRepository
    {
        /// <summary>
        /// Null when no packer has this id.
        /// </summary>
        EmbaladeiraBO ConsultaEmbaladeira(int idEmbaladeira);

        /// <summary>
        /// The packers with these ids; an id that does not exist is left out of the list.
        /// </summary>
        List<EmbaladeiraBO> ListaEmbaladeiras(IEnumerable<int> idsEmbaladeiras);

        void SalvaEmbaladeira(EmbaladeiraBO embaladeira);

        void ExcluiEmbaladeira(int idEmbaladeira);
    }
}
