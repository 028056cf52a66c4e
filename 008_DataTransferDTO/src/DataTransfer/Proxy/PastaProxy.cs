namespace DataTransfer.Proxy
{
    /// <summary>
    /// A folder by id and name only.
    /// </summary>
    public class PastaProxy
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }
}
