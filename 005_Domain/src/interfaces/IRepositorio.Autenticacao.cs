namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of logins and logouts.
    /// </summary>
    public partial interface IRepositorio
    {
        IPreferenciaDeColunaRepository PreferenciasDeColunas { get; }
    }
}
