namespace Domain.interfaces
{
    /// <summary>
    /// The fleet's maintenance agenda and its plan.
    /// </summary>
    public partial interface IRepositorio
    {
        IManutencaoAgendadaRepository ManutencoesAgendadas { get; }
    }
}
