namespace DataTransfer.Proxy
{
    /// <summary>
    /// Reception cost table as listed for selection: header only, no bands and no row version.
    /// </summary>
    public class TabelaDeCustosDeRecepcaoProxy
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public int IdItemDeEstoque { get; set; }
        public bool Ativa { get; set; }
    }
}
