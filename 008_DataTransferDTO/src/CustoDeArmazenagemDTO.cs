namespace DataTransfer.DTO
{
    /// <summary>
    /// One calculated fortnight of storage costs of an item at a location, with the names the
    /// results screen shows. Quantities in kg, costs in money; IdFaturavel is set once sent to billing.
    /// </summary>
    public class CustoDeArmazenagemDTO
    {
        public int Id { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public string NomeDoLocalDeArmazenagem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string NomeDoItemDeEstoque { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public int NumeroDaQuinzena { get; set; }
        public int Entradas { get; set; }
        public int Saidas { get; set; }
        public int Estoque { get; set; }
        public int BaseDeCalculo { get; set; }
        public int QuebraTecnica { get; set; }
        public int RetencaoRecepcao { get; set; }
        public int RetencaoArmazenagem { get; set; }
        public decimal CustoRecepcao { get; set; }
        public decimal CustoArmazenagem { get; set; }
        public int? IdFaturavel { get; set; }
    }
}
