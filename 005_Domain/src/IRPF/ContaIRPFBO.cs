namespace Domain.IRPF
{
    /// <summary>
    /// An account of the income-tax (IRPF) book, which the accounts of the chart post to
    /// (ContaContabilBO.IdContaIRPF).
    /// </summary>
    public class ContaIRPFBO : BasicBO
    {
        public string Nome { get; set; }
    }
}
