/*
 * Only looks up one FazendaBO by its integer id; it has no write members.
 */
using Domain.PlanejamentoAgricola;

namespace Domain.interfaces
{
    public interface IFazendaRepository
    {
        FazendaBO ConsultaFazenda(int idFazenda);
    }
}
