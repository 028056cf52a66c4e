namespace DataTransfer.DTO
{
    /// <summary>
    /// A note and the NF-e XML the client signed for it.
    /// </summary>
    public class EnvelopeArquivoXmlDTO
    {
        public int Id { get; set; }
        public string ArquivoXml { get; set; }
    }
}
