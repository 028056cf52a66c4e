namespace Domain.Imobilizado
{
    /// <summary>
    /// A rural property of a company; accounting entries and invoice items name it (IdImovelRural)
    /// for the rural income tax (IRPF).
    /// </summary>
    public class ImovelRuralBO : BasicBO
    {
        public string Nome { get; set; }
        public int IdEmpresa { get; set; }
        public bool Ativo { get; set; }
    }
}
