namespace Domain.Vendas
{
    /// <summary>
    /// A state tax registration (inscrição estadual) of a company: the establishment that issues
    /// the NF-e, whose number appears on the documents.
    /// </summary>
    public class InscricaoEstadualBO : BasicBO
    {
        public int IdEmpresa { get; set; }
        public string Nome { get; set; }
        public string Numero { get; set; }
        public bool Ativa { get; set; }
        public bool IsEmissaoDeNFeHabilitada { get; set; }

        /// <summary>
        /// The NF-e numbers of this registration are given by the system, not typed in.
        /// </summary>
        public bool IsNumeracaoAutomatica { get; set; }
    }
}
