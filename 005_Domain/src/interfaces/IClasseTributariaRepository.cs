/*
 * Looks up one tax class by its id and declares no write operations.
 */
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IClasseTributariaRepository
    {
        ClasseTributariaBO ConsultaClasseTributaria(int idClasse);
    }
}
