namespace DataTransfer.DTO
{
    /// <summary>
    /// The document numbers of a delivery slip being entered, checked against the slips already
    /// stored: the origin slip and invoice of the producer (by state registration) and the
    /// destination slip and invoice (by client and by destination location). Null or zero
    /// numbers and empty texts are not checked.
    /// </summary>
    public class DocumentosDeRomaneioDTO
    {
        public int? IdAnoAgricola { get; set; }
        public string InscricaoEstadual { get; set; }
        public int? NumeroRomaneioOrigem { get; set; }
        public string NumeroNotaFiscalOrigem { get; set; }
        public int? IdCliente { get; set; }
        public int? IdLocalDestino { get; set; }
        public int? NumeroRomaneioDestino { get; set; }
        public string NumeroNotaFiscalDestino { get; set; }
    }
}
