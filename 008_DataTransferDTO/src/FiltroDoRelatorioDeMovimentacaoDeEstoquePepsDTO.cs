using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Filter of the FIFO (PEPS) stock movement report: the movements of one storage location
    /// from DataInicial to DataFinal; earlier movements give the opening balances and supplies.
    /// </summary>
    public class FiltroDoRelatorioDeMovimentacaoDeEstoquePepsDTO
    {
        public int IdLocalDeArmazenagem { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }
}
