namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of the livestock area.
    /// </summary>
    public partial interface IRepositorio
    {
        ILoteDeAnimaisRepository LotesDeAnimais { get; }

        IMovimentoDeRebanhoRepository MovimentosDeRebanho { get; }

        IConsumoDeRacoesRepository ConsumosDeRacoes { get; }
    }
}
