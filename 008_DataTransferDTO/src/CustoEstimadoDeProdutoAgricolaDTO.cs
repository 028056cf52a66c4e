namespace DataTransfer.DTO
{
    /// <summary>
    /// Estimated unit cost of a product for an agricultural year and season, with the product's
    /// name; the list the client edits and sends back.
    /// </summary>
    public class CustoEstimadoDeProdutoAgricolaDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int IdAnoAgricola { get; set; }
        public int IdProduto { get; set; }
        public string NomeProduto { get; set; }
        public string Safra { get; set; }
        public decimal CustoUnitario { get; set; }
    }
}
