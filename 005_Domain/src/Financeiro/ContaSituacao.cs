namespace Domain.Faturamento
{
    /// <summary>
    /// The situations a receivable goes through, with the code stored in ContaAReceber.Situacao.
    /// </summary>
    public sealed class ContaSituacao
    {
        public static readonly ContaSituacao EmAberto = new ContaSituacao("Em Aberto", "Em aberto");
        public static readonly ContaSituacao Recebida = new ContaSituacao("Recebida", "Recebida");

        private ContaSituacao(string codigo, string descricao)
        {
            Codigo = codigo;
            Descricao = descricao;
        }

        public string Codigo { get; }

        public string Descricao { get; }
    }
}
