namespace DataTransfer.DTO
{
    /// <summary>
    /// The current balance of a stock item at a storage place, for integrators (ListaEstoques,
    /// ListaEstoquesDePecas).
    /// </summary>
    public class EstoqueIntegracaoDTO
    {
        public int IdItemDeEstoque { get; set; }
        public string NomeDoItem { get; set; }
        public string TipoDeEstoque { get; set; }
        public string GrupoDeEstoque { get; set; }
        public string Unidade { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public string LocalDeArmazenagem { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        public decimal CustoMedio { get; set; }
    }
}
