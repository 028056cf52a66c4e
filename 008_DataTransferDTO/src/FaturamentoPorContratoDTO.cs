/*
 * Plain holder pairing a contract id with its billed amount.
 */
namespace DataTransfer.DTO
{
    public class FaturamentoPorContratoDTO
    {
        public int IdContrato { get; set; }
        public decimal ValorFaturado { get; set; }

        public FaturamentoPorContratoDTO() { }
    }
}
