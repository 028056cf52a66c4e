namespace Domain.interfaces
{
    /// <summary>
    /// Repositories the outgoing notes read besides their own: faturas, grain sale contracts the taxes posted on sales and the receivables.
    /// </summary>
    public partial interface IRepositorio
    {
        IFaturaRepository Faturas { get; }

        IContratoDeVendaDeGraosRepository ContratosDeVendaDeGraos { get; }

        IImpostoRepository Impostos { get; }

        IContaAReceberRepository ContasAReceber { get; }
    }
}
