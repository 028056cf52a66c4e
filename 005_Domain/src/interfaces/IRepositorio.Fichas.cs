namespace Domain.interfaces
{
    /// <summary>
    /// Stock cards (average cost and running balance of the stock movements) and the events their
    /// recalculation raises.
    /// </summary>
    public partial interface IRepositorio
    {
        IFichaDeEstoqueRepository FichasDeEstoque { get; }

        IEventoRepository Eventos { get; }
    }
}
