namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of the currencies and their rates (kept up to date by the rate updaters of
    /// BusinessObjects).
    /// </summary>
    public partial interface IRepositorio
    {
        IMoedaRepository Moedas { get; }

        IValorDeMoedaRepository ValoresDeMoedas { get; }
    }
}
