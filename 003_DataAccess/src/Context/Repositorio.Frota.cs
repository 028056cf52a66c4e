using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private ManutencaoAgendadaRepository manutencoesAgendadas;

        public IManutencaoAgendadaRepository ManutencoesAgendadas
        {
            get
            {
                return manutencoesAgendadas ?? (manutencoesAgendadas = new ManutencaoAgendadaRepository());
            }
        }
    }
}
