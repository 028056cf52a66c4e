namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// An account of the chart of accounts. TipoDeCustoVariavel classifies the variable costs the
    /// account takes (for instance SERVIÇO, the accounts field operations are charged to).
    /// </summary>
    public class ContaContabilBO : BasicBO
    {
        public string Nome { get; set; }
        public string Classificacao { get; set; }
        public int CodigoReduzido { get; set; }
        public string TipoDeCustoVariavel { get; set; }
        public bool ExigeCentroDeCustos { get; set; }
        public bool ExigeUnidadeDeNegocios { get; set; }
    }
}
