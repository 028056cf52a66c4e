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
        public bool Ativo { get; set; }
        public decimal? ValorAlcadaCompras { get; set; }
        /// <summary>
        /// Given only to create a user (AdministracaoService.SalvaUsuario); never read back.
        /// </summary>
        public string Senha { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
