/*
 * Looks up a country (PaisBO) by its ISO code string, not by an integer id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IPaisRepository
    {
        PaisBO Consulta(string codigoISO);
    }
}
