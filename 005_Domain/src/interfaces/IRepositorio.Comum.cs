namespace Domain.interfaces
{
    /// <summary>
    /// Repositories several areas share: customers and suppliers, storage contracts.
    /// </summary>
    public partial interface IRepositorio
    {
        IClienteFornecedorRepository ClientesFornecedores { get; }

        IContratoDeArmazenagemRepository ContratosDeArmazenagem { get; }
    }
}
