using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private EventoDFeRepository eventosDFe;

        public IEventoDFeRepository EventosDFe
        {
            get
            {
                return eventosDFe ?? (eventosDFe = new EventoDFeRepository());
            }
        }
    }
}
