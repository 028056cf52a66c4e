namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// A cost centre of a business unit. Capacidade and QuantidadeProduzida are the bases on
    /// which costs are shared out among centres (null when not measured); a field's cost centre
    /// has the planted area as its capacity.
    /// </summary>
    public class CentroDeCustoBO : BasicBO
    {
        public string Nome { get; set; }
        public string Tipo { get; set; }
        public bool Ativo { get; set; }
        public int IdUnidade { get; set; }
        public int? IdUnidadeDeMedida { get; set; }
        public decimal? Capacidade { get; set; }
        public decimal? QuantidadeProduzida { get; set; }
    }
}
