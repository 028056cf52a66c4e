using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A certificate sent to the server: the envelope sealed with the transport key (the content
    /// key wrapped by it, and the PFX and password encrypted with that key), the companies to link
    /// and the accepted terms.
    /// </summary>
    public class EnvioDeCertificadoDigitalDTO
    {
        public string ThumbprintDaChaveDeTransporte { get; set; }
        public byte[] ChaveCifrada { get; set; }
        public byte[] DadosCifrados { get; set; }
        public List<int> IdsEmpresas { get; set; }
        public bool AceitouTermoDeCiencia { get; set; }
        public string VersaoDoTermoDeCiencia { get; set; }
    }
}
