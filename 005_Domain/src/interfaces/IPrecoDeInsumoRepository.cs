/*
 * Contract for input prices: listed by ledger account, harvest year and season text, then saved or
 * deleted as whole lists.
 */
using System.Collections.Generic;
using Domain.PlanejamentoAgricola;

namespace Domain.interfaces
{
    public interface IPrecoDeInsumoRepository
    {
        List<PrecoDeInsumoBO> ListaPrecos(int idContaContabil, int idAnoAgricola, string safra);

        void SalvaPrecos(List<PrecoDeInsumoBO> precos);

        void ExcluiPrecos(List<PrecoDeInsumoBO> precos);
    }
}
