namespace DataTransfer.DTO
{
    /// <summary>
    /// A currency of the company database (the real is Id 1).
    /// </summary>
    public class MoedaDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Simbolo { get; set; }
    }
}
