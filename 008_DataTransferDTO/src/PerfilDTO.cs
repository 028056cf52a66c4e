namespace DataTransfer.DTO
{
    /// <summary>
    /// A user profile as the screens list and edit it.
    /// </summary>
    public class PerfilDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
