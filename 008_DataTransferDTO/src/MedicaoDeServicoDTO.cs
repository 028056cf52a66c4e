using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A service measurement of a purchase order; Aprovacao is the situation of its approval when
    /// it measures beyond what the order contracted (SituacaoDeAprovacaoVO), and
    /// ItensDeNotasFiscais the supplier invoices it was integrated into.
    /// </summary>
    public class MedicaoDeServicoDTO
    {
        public int Id { get; set; }
        public int IdOrdemDeCompra { get; set; }
        public DateTime? Data { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        public int? Aprovacao { get; set; }
        public byte[] TimeStamp { get; set; }
        public List<int> ItensDeNotasFiscais { get; set; } = new List<int>();
    }
}
