namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// A tax a company posts on its sales (ICMS, IPI, PIS, PIS ST, COFINS, COFINS ST): the
    /// account debited with the tax as an expense and the account that holds it as a provision
    /// until it is paid.
    /// </summary>
    public class ImpostoBO : BasicBO
    {
        public int IdEmpresa { get; set; }

        public string Nome { get; set; }

        public int IdContaDebito { get; set; }

        public int IdContaProvisao { get; set; }
    }
}
