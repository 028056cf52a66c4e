using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Values of reference rates (e.g. the TR), as the client sends them.
    /// </summary>
    public class ValoresDeTaxaReferencialDTO
    {
        /// <summary>
        /// The value of one rate on one reference date.
        /// </summary>
        public class ValorDTO
        {
            public int IdTaxa { get; set; }
            public DateTime DataDeReferencia { get; set; }
            public decimal Valor { get; set; }
        }
    }
}
