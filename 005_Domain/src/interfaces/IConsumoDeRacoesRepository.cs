/*
 * Reads one feed-consumption record by id and saves one.
 */
using Domain.Pecuaria;

namespace Domain.interfaces
{
    public interface IConsumoDeRacoesRepository
    {
        ConsumoDeRacoesBO Consulta(int idConsumo);

        void Salva(ConsumoDeRacoesBO consumo);
    }
}
