using System.Collections.Generic;
using DataTransfer.DTO;
using Domain.Estoques;

namespace Domain.interfaces
{
    /// <summary>
    /// Current stock balances, computed from the movements.
    /// </summary>
    public interface ISaldoDeEstoqueRepository
    {
        /// <summary>
        /// Balance of the item at the location over all lots, or null when it never moved there.
        /// </summary>
        SaldoDeEstoqueDTO ConsultaSaldoAtual(int idLocal, int idItem);

        /// <summary>
        /// Balances of the items at the location over all lots; items that never moved there are
        /// absent.
        /// </summary>
        List<SaldoDeEstoqueDTO> ListaSaldosAtuaisDoLocal(int idLocal, List<int> idsItens);

        /// <summary>
        /// Balances, per location, item and lot, that the movements leave negative.
        /// </summary>
        List<SaldoDeEstoqueDTO> ListaSaldosNegativos();

        /// <summary>
        /// Throws when the movement left the balance of its item at its location (or its lot)
        /// negative. Call after the movement was submitted.
        /// </summary>
        void Valida(MovimentoDeEstoqueBO movimento);

        /// <summary>
        /// Same as Valida(movimento) for several movements; every negative balance is reported in
        /// one exception.
        /// </summary>
        void Valida(IEnumerable<MovimentoDeEstoqueBO> movimentos);
    }
}
