namespace DataTransfer.DTO
{
    /// <summary>
    /// The user of a session, as handed to clients.
    /// </summary>
    public class UsuarioDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public int IdPerfil { get; set; }
    }
}
