/*
 * Reads one LavouraBO by id and saves one LavouraBO; it offers no delete.
 */
using Domain.PlanejamentoAgricola;

namespace Domain.interfaces
{
    public interface ILavouraRepository
    {
        LavouraBO Consulta(int idLavoura);

        void Salva(LavouraBO lavoura);
    }
}
