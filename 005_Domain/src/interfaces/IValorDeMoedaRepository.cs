using System;
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IValorDeMoedaRepository
    {
        /// <summary>
        /// Writes the rate at once: the currency's rate of that date is replaced, or a new one is
        /// inserted.
        /// </summary>
        void SalvaValor(ValorDeMoedaBO valor);

        /// <summary>
        /// Loads the rates of the currency between the two dates (both included); the *UsandoPool
        /// reads are served from them.
        /// </summary>
        void CriaPool(int idMoeda, DateTime dataInicial, DateTime dataFinal);

        /// <summary>
        /// The rate of the date or, failing that, the latest of the days before it, looking back at
        /// most the given number of days. Null when the pool has none.
        /// </summary>
        ValorDeMoedaBO ConsultaValorUsandoPool(DateTime data, int diasAnteriores);

        /// <summary>
        /// The latest rate of the pool, or null when it is empty.
        /// </summary>
        ValorDeMoedaBO ConsultaValorMaisRecenteUsandoPool();
    }
}
