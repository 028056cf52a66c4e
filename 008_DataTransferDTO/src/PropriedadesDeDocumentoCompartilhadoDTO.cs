namespace DataTransfer.DTO
{
    /// <summary>
    /// What is recorded of a shared file besides its content: its document type and a description.
    /// </summary>
    public class PropriedadesDeDocumentoCompartilhadoDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int IdArquivo { get; set; }
        public int? IdTipoDeDocumento { get; set; }
        public string Descricao { get; set; }
    }
}
