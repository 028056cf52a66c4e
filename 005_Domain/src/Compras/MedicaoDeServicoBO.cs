using System;

namespace Domain.Compras
{
    /// <summary>
    /// A service measurement of a purchase order. One above the contracted quantity waits for an
    /// approval; Aprovacao keeps that approval's situation (SituacaoDeAprovacaoVO).
    /// </summary>
    public class MedicaoDeServicoBO : BasicBO
    {
        public int? IdOrdemDeCompra { get; set; }
        public DateTime? Data { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        public int? Aprovacao { get; set; }
    }
}
