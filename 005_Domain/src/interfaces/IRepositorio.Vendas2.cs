namespace Domain.interfaces
{
    /// <summary>
    /// Repositories the outgoing notes read besides their own: faturas and grain sale contracts.
    /// </summary>
    public partial interface IRepositorio
    {
        IFaturaRepository Faturas { get; }

        IContratoDeVendaDeGraosRepository ContratosDeVendaDeGraos { get; }
    }
}
