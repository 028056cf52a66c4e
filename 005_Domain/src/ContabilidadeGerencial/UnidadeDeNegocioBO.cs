namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// A business unit; entries, cost centres and contracts are assigned to one. A unit may hang
    /// under a parent unit (IdUnidadeMae).
    /// </summary>
    public class UnidadeDeNegocioBO : BasicBO
    {
        public string Nome { get; set; }
        public int? IdUnidadeMae { get; set; }
        public bool Ativa { get; set; }
    }
}
