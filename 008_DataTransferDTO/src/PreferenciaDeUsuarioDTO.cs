namespace DataTransfer.DTO
{
    /// <summary>
    /// A preference a client hands over at logout: whether a column of one of its views is shown.
    /// Stored per user, view and column (PreferenciaDeColunaBO).
    /// </summary>
    public class PreferenciaDeUsuarioDTO
    {
        public string NomeDaView { get; set; }
        public string NomeDaColuna { get; set; }
        public bool IsVisivel { get; set; }
    }
}
