namespace Domain.interfaces
{
    /// <summary>
    /// Repositories several areas share: customers and suppliers, storage contracts, the chart
    /// of accounts and the billing queue.
    /// </summary>
    public partial interface IRepositorio
    {
        IClienteFornecedorRepository ClientesFornecedores { get; }

        IContratoDeArmazenagemRepository ContratosDeArmazenagem { get; }

        IContaContabilRepository ContasContabeis { get; }

        IFaturavelRepository Faturaveis { get; }
    }
}
