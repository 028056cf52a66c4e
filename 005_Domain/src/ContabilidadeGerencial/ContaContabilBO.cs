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
        public int? IdContaIRPF { get; set; }

        /// <summary>
        /// The IRPF account this account posts to; null when it posts to none.
        /// </summary>
        public IRPF.ContaIRPFBO ContaIrpf
        {
            get
            {
                if (IdContaIRPF == null)
                    return null;
                if (contaIrpf == null || contaIrpf.Id != IdContaIRPF.Value)
                    contaIrpf = repositorio.ContasIRPF.ConsultaConta(IdContaIRPF.Value);
                return contaIrpf;
            }
        }

        private IRPF.ContaIRPFBO contaIrpf;
    }
}
