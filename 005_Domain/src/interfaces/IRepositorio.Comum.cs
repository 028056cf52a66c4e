namespace Domain.interfaces
{
    /// <summary>
    /// Repositories several areas share: customers and suppliers, storage contracts, the chart
    /// of accounts, the billing queue, profiles and their permissions, authorizations to post after
    /// the deadline and rural properties.
    /// </summary>
    public partial interface IRepositorio
    {
        IClienteFornecedorRepository ClientesFornecedores { get; }

        IContratoDeArmazenagemRepository ContratosDeArmazenagem { get; }

        IContaContabilRepository ContasContabeis { get; }

        IFaturavelRepository Faturaveis { get; }

        IPerfilRepository Perfis { get; }

        IPermissaoPorFuncionalidadeRepository PermissoesPorFuncionalidade { get; }

        IAutorizacaoDeLancamentoForaDoPrazoRepository AutorizacoesDeLancamentoForaDoPrazo { get; }

        IImovelRuralRepository ImoveisRurais { get; }
    }
}
