using System;

namespace BCBClient
{
    /// <summary>
    /// A rate of a currency in reais, as Banco Central published it in its closing PTAX bulletin.
    /// </summary>
    public class ValorDeMoedaDTO
    {
        /// <summary>The date of the bulletin.</summary>
        public DateTime Data { get; set; }

        public decimal ValorCompra { get; set; }

        public decimal ValorVenda { get; set; }
    }
}
