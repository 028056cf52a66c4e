using System;

namespace Domain.Imobilizado
{
    /// <summary>
    /// An accounted depreciation of an item; its entry is the LancamentoContabil of Origem
    /// "Depreciacao" and IdOrigem its Id.
    /// </summary>
    public class DepreciacaoDeItemDeImobilizadoBO : BasicBO
    {
        public const string Origem = "Depreciacao";

        public int IdItemDeImobilizado { get; set; }
        public int IdAnoAgricola { get; set; }
        public DateTime DataDeReferencia { get; set; }
        public decimal Valor { get; set; }
    }
}
