/*
 * Contract to look up one plot by its id.
 */
using Domain.PlanejamentoAgricola;

namespace Domain.interfaces
{
    public interface ITalhaoRepository
    {
        TalhaoBO ConsultaTalhao(int idTalhao);
    }
}
