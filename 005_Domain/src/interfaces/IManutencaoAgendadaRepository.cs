using System.Collections.Generic;
using Domain.Frota;

namespace Domain.interfaces
{
    public interface IManutencaoAgendadaRepository
    {
        /// <summary>
        /// The highest Id of the agenda, 0 when it is empty.
        /// </summary>
        int ConsultaUltimoId();

        List<RegraDeManutencaoBO> ListaRegrasAtivas();

        List<ManutencaoAgendadaBO> ListaManutencoesDaRegra(int idRegraDeManutencao);

        void SalvaManutencoes(IEnumerable<ManutencaoAgendadaBO> manutencoes);
    }
}
