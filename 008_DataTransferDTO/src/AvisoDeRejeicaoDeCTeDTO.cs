namespace DataTransfer.DTO
{
    /// <summary>
    /// SEFAZ rejected the CT-e.
    /// </summary>
    public class AvisoDeRejeicaoDeCTeDTO
    {
        public int IdCTe { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string Motivo { get; set; }
        public string ArquivoXml { get; set; }
    }
}
