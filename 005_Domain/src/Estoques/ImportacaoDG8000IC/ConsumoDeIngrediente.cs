namespace Domain.Estoques.ImportacaoDG8000IC
{
    /// <summary>
    /// Uma linha do relatório "Ingredient consumption" do DG8000-IC.
    /// QuantidadeCarregada é a coluna "Loaded, kg".
    /// </summary>
    public class ConsumoDeIngrediente
    {
        public string Nome { get; set; }
        /// <summary>
        /// Already summed across repeated rows for the same ingredient and always positive.
        /// </summary>
        public decimal QuantidadeCarregada { get; set; }
    }
}
