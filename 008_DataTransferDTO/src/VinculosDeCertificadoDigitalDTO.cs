using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The companies a stored certificate is to be linked to.
    /// </summary>
    public class VinculosDeCertificadoDigitalDTO
    {
        public int IdCertificado { get; set; }
        public List<int> IdsEmpresas { get; set; }
    }
}
