namespace DataTransfer.Proxy
{
    /// <summary>
    /// A tag by id and name only, for lists that need no values or screens.
    /// </summary>
    public class TagProxy
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }
}
