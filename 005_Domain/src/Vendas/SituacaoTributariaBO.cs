namespace Domain.Vendas
{
    /// <summary>
    /// A tax situation code (CST) of IBS/CBS and the groups of the document it calls for.
    /// </summary>
    public class SituacaoTributariaBO : BasicBO
    {
        public string Cst { get; set; }
        public string Descricao { get; set; }
        public bool IsIBSCBS { get; set; }
        public bool IsIBSCBSMono { get; set; }
        public bool IsRed { get; set; }
        public bool IsDif { get; set; }
        public bool IsTransfCred { get; set; }
        public bool IsCredPresIBSZFM { get; set; }
        public bool IsAjusteCompet { get; set; }
    }
}
