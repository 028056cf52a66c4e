namespace DataTransfer.DTO
{
    /// <summary>
    /// A feature of the client's interface that permissions are given on; IdElementoPai places it
    /// in the tree.
    /// </summary>
    public class ElementoDeInterfaceDTO
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public int? IdElementoPai { get; set; }
    }
}
