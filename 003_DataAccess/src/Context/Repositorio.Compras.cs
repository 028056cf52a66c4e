using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private EventoDFeRepository eventosDFe;
        private ControleNsuRepository controlesNsu;

        public IEventoDFeRepository EventosDFe
        {
            get
            {
                return eventosDFe ?? (eventosDFe = new EventoDFeRepository());
            }
        }

        public IControleNsuRepository ControlesNsu
        {
            get
            {
                return controlesNsu ?? (controlesNsu = new ControleNsuRepository());
            }
        }
    }
}
