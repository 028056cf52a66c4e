namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of the grain delivery slips.
    /// </summary>
    public partial interface IRepositorio
    {
        IRomaneioRepository Romaneios { get; }
    }
}
