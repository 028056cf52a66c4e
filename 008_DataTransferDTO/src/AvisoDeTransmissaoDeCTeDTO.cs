namespace DataTransfer.DTO
{
    /// <summary>
    /// The client sent the CT-e to SEFAZ under this access key.
    /// </summary>
    public class AvisoDeTransmissaoDeCTeDTO
    {
        public int IdCTe { get; set; }
        public string ChaveDeAcesso { get; set; }
    }
}
