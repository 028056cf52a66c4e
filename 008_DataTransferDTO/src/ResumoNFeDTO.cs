using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An event of an NF-e as the SEFAZ distribution returns it (type, manifestation code,
    /// protocol, receipt date and the event's XML), such as the registration of an export.
    /// </summary>
    public class ResumoNFeDTO
    {
        public string TipoDeEvento { get; set; }

        public int CodigoManifestacao { get; set; }

        public string NumeroDoProtocolo { get; set; }

        public DateTime DataDoRecebimento { get; set; }

        public string ArquivoXml { get; set; }
    }
}
