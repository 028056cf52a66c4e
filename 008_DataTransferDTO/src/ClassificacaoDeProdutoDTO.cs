namespace DataTransfer.DTO
{
    /// <summary>
    /// A quality classification (grading) of a product, optionally tied to a weighing.
    /// </summary>
    public class ClassificacaoDeProdutoDTO
    {
        public int Id { get; set; }
        public int? IdPesagem { get; set; }
    }
}
