/*
 * Looks up one InscricaoEstadualBO by id; CriaPool takes no arguments.
 */
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IInscricaoEstadualRepository
    {
        void CriaPool();

        InscricaoEstadualBO Consulta(int idInscricaoEstadual);
    }
}
