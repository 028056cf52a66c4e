using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The fill-ups of a period, with their quantity and value totals.
    /// </summary>
    public class AbastecimentosDeCombustiveisDTO
    {
        public List<AbastecimentoDeCombustivelDTO> Abastecimentos { get; set; }
        public decimal QuantidadeTotal { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
