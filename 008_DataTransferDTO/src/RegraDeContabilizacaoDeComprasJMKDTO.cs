namespace DataTransfer.DTO
{
    /// <summary>
    /// How a JMK purchase of a category is accounted: debit account on the cost centre, credit
    /// account.
    /// </summary>
    public class RegraDeContabilizacaoDeComprasJMKDTO
    {
        public int Id { get; set; }
        public string Categoria { get; set; }
        public int IdContaContabilDebito { get; set; }
        public int? IdCentroDeCusto { get; set; }
        public int IdContaContabilCredito { get; set; }
    }
}
