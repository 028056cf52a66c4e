namespace Domain.Financeiro
{
    /// <summary>
    /// A credit of the accounting entry that gave rise to a receivable (the sale of its note),
    /// on an account that posts to the IRPF book; a receipt of the receivable is split across
    /// these credits in proportion to their values.
    /// </summary>
    public class CreditoDeContaAReceberBO
    {
        public int IdContaAReceber { get; set; }

        public int IdLancamento { get; set; }

        public int IdPartida { get; set; }

        public int IdContaContabil { get; set; }

        public int? IdImovelRural { get; set; }

        public string Historico { get; set; }

        public decimal Valor { get; set; }
    }
}
