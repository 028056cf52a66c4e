namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of purchase freight and of the invoicing of fleet service orders.
    /// </summary>
    public partial interface IRepositorio
    {
        IConhecimentoDeTransporteRepository ConhecimentosDeTransporte { get; }

        IEntregaDeCompraRepository EntregasDeCompras { get; }

        IOrdemDeServicoFrotasRepository OrdensDeServicosFrotas { get; }

        IEventoDeIntegracaoFrotasRepository EventosDeIntegracaoFrotas { get; }
    }
}
