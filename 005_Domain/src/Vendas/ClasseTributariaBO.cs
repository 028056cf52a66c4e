namespace Domain.Vendas
{
    /// <summary>
    /// A tax class (cClassTrib) of IBS/CBS under its situation code.
    /// </summary>
    public class ClasseTributariaBO : BasicBO
    {
        public int IdCST { get; set; }
        public string Codigo { get; set; }
        public string Nome { get; set; }
    }
}
