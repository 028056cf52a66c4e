namespace Domain.interfaces
{
    /// <summary>
    /// The fleet: the maintenance agenda and its plan, fuel fill-ups and the Nuntec integration;
    /// the advances the fill-ups charge to the owners of third parties' assets.
    /// </summary>
    public partial interface IRepositorio
    {
        IManutencaoAgendadaRepository ManutencoesAgendadas { get; }

        IAbastecimentoDeCombustivelRepository AbastecimentosDeCombustiveis { get; }

        IAdiantamentoAFornecedorRepository AdiantamentosAFornecedores { get; }

        IContaDeAdiantamentoRepository ContasDeAdiantamento { get; }

        IEventoNuntecRepository EventosNuntec { get; }

        IParametrosDeIntegracaoNuntecRepository ParametrosDeIntegracaoNuntec { get; }
    }
}
