namespace DataTransfer.DTO
{
    /// <summary>
    /// Identifies a saved record to the client: its key and row version, plus free Dados.
    /// </summary>
    public class IdentificadorDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public string Dados { get; set; }
    }
}
