/*
 * Only looks up one LocalDePecuariaBO by its integer id; it has no write members.
 */
using Domain.Pecuaria;

namespace Domain.interfaces
{
    public interface ILocalDePecuariaRepository
    {
        LocalDePecuariaBO Consulta(int idLocal);
    }
}
