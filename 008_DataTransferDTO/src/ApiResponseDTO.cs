namespace DataTransfer.DTO
{
    /// <summary>
    /// Envelope of every REST answer. Dados holds the result serialized as JSON text, and
    /// DadosAsByteArray a binary result such as a PDF; on failure IsSucesso is false and Mensagem
    /// says why.
    /// </summary>
    public class ApiResponseDTO
    {
        public bool IsSucesso { get; set; }
        public string Dados { get; set; }
        public byte[] DadosAsByteArray { get; set; }
        public string Mensagem { get; set; }
    }
}
