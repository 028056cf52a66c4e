/*
 * Reads one crop record by its id and offers no writes.
 */
using Domain.ControleAgricola;

namespace Domain.interfaces
{
    public interface ICulturaRepository
    {
        CulturaBO Consulta(int idCultura);
    }
}
