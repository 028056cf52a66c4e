namespace DataTransfer.DTO
{
    /// <summary>
    /// The client sent the MDF-e to SEFAZ: the receipt it got.
    /// </summary>
    public class AvisoDeTransmissaoDeMDFeDTO
    {
        public int IdMDFe { get; set; }
        public string NumeroReciboSefaz { get; set; }
    }
}
