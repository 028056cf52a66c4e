/*
 * Monthly production total with year, month and quantity, and no range check on the month.
 */
namespace DataTransfer.DTO
{
    public class SumarioDeProducaoPorMesDTO
    {
        public int Ano { get; set; }
        public int Mes { get; set; }
        public decimal Quantidade { get; set; }
    }
}
