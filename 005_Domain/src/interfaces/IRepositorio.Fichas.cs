namespace Domain.interfaces
{
    /// <summary>
    /// Stock cards (average cost and running balance of the stock movements).
    /// </summary>
    public partial interface IRepositorio
    {
        IFichaDeEstoqueRepository FichasDeEstoque { get; }
    }
}
