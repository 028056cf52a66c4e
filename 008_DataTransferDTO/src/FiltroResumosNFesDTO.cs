using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// NF-e summaries of a recipient (all when blank) issued in a period (both days included);
    /// SomenteSemManifestacao leaves out those the recipient already manifested on.
    /// </summary>
    public class FiltroResumosNFesDTO
    {
        public string CnpjCpfDestinatario { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public bool SomenteSemManifestacao { get; set; }
    }
}
