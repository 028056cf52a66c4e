namespace DataTransfer.DTO
{
    /// <summary>
    /// The moisture observed on one delivery slip, with its destination location, stock item,
    /// fortnight (Ano, Mes, Quinzena 1 or 2) and net weight at destination in kg; the reception
    /// costs are charged from it.
    /// </summary>
    public class UmidadePorRomaneioDTO
    {
        public int IdRomaneio { get; set; }
        public int IdLocalDestino { get; set; }
        public int IdItemDeEstoque { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public int Quinzena { get; set; }
        public decimal PercentagemObservada { get; set; }
        public int PesoLiquidoDestino { get; set; }
    }
}
