/*
 * Repository contract that looks up one VersaoDeOrcamentoAgricolaBO by its id.
 */
using Domain.PlanejamentoAgricola;

namespace Domain.interfaces
{
    public interface IVersaoDeOrcamentoAgricolaRepository
    {
        VersaoDeOrcamentoAgricolaBO ConsultaVersao(int idVersao);
    }
}
