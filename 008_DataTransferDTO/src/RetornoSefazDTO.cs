namespace DataTransfer.DTO
{
    /// <summary>
    /// What SEFAZ answered to an NF-e request: accepted or not, its status and reason, and for an accepted one the access key, the XML and, for a correction letter, its PDF.
    /// </summary>
    public class RetornoSefazDTO
    {
        public bool IsSucesso { get; set; }
        public string CStat { get; set; }
        public string XMotivo { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string ArquivoXml { get; set; }
        public byte[] ArquivoPdf { get; set; }
    }
}
