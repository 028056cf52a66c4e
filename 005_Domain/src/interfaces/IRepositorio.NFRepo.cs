namespace Domain.interfaces
{
    /// <summary>
    /// The outgoing notes (NF-e) with their items, instalments, volumes, events, referenced notes and retentions.
    /// </summary>
    public partial interface IRepositorio
    {
        INotaFiscalDeSaidaRepository NotasFiscaisDeSaida { get; }
    }
}
