namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// An accountant responsible for the companies, whom the NF-e may authorise to download it.
    /// </summary>
    public class ContabilistaBO : BasicBO
    {
        public string Nome { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
    }
}
