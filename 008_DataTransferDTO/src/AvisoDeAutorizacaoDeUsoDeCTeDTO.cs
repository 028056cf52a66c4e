/*
 * Carries the CT-e id with the access key, authorization protocol number and XML file.
 */
namespace DataTransfer.DTO
{
    /// <summary>
    /// SEFAZ authorised the CT-e.
    /// </summary>
    public class AvisoDeAutorizacaoDeUsoDeCTeDTO
    {
        public int IdCTe { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string NumeroProtocoloAutorizacao { get; set; }
        public string ArquivoXml { get; set; }
    }
}
