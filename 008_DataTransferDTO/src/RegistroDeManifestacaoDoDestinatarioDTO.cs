namespace DataTransfer.DTO
{
    /// <summary>
    /// The recipient's manifestation (event code) on the NF-e of a summary.
    /// </summary>
    public class RegistroDeManifestacaoDoDestinatarioDTO
    {
        public int IdResumo { get; set; }
        public int CodigoManifestacao { get; set; }
    }
}
