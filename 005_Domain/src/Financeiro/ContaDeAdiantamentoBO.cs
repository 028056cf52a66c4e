namespace Domain.Financeiro
{
    /// <summary>
    /// The advance account of a holder (supplier) in a company: the advances made to it are posted
    /// to its ledger account.
    /// </summary>
    public class ContaDeAdiantamentoBO : BasicBO
    {
        public string Nome { get; set; }

        public bool Ativa { get; set; }

        public int IdEmpresa { get; set; }

        public int? IdTitular { get; set; }

        public int IdContaContabil { get; set; }
    }
}
