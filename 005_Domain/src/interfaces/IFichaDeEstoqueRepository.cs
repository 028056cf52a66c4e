using System;
using System.Collections.Generic;
using Domain.Estoques;

namespace Domain.interfaces
{
    /// <summary>
    /// Stock cards, built from the stock movements: the balance before a date and the movements
    /// from that date on. Lock the cards (FichaDeEstoqueLockControl) before reading them.
    /// </summary>
    public interface IFichaDeEstoqueRepository
    {
        /// <summary>
        /// One card per key, in the keys' order (repeated keys give one card), from the day of
        /// dataInicial; a key that never moved gives an empty card.
        /// </summary>
        List<FichaDeEstoqueBO> ListaFichas(List<FichaDeEstoqueBO.Chave> chaves, DateTime dataInicial);

        /// <summary>
        /// The cards without lot of the items at the location, one per item.
        /// </summary>
        List<FichaDeEstoqueBO> ListaFichas(int idLocalDeArmazenagem, List<int> idsItensDeEstoque, DateTime dataInicial);

        FichaDeEstoqueBO ConsultaFicha(int idLocalDeArmazenagem, int idItemDeEstoque, int? idLote, DateTime dataInicial);

        /// <summary>
        /// Queues the card's new movements for insertion and the recalculated values of the stored
        /// ones for update; SubmitChanges writes them and gives the new ones their Id.
        /// </summary>
        void SalvaFicha(FichaDeEstoqueBO ficha);

        void SalvaFichas(IEnumerable<FichaDeEstoqueBO> fichas);
    }
}
