namespace Domain.Compras
{
    /// <summary>
    /// A fiscal operation code (CFOP) with its description.
    /// </summary>
    public class CfopBO : BasicBO
    {
        public string Codigo { get; set; }
        public string Nome { get; set; }
    }
}
