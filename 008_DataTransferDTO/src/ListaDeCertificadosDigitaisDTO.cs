using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The certificate screen: the certificates the user can see and the companies he may link
    /// them to.
    /// </summary>
    public class ListaDeCertificadosDigitaisDTO
    {
        public List<CertificadoDigitalDTO> Certificados { get; set; }
        public List<EmpresaDoCertificadoDigitalDTO> Empresas { get; set; }
    }
}
