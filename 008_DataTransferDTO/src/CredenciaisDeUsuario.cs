namespace DataTransfer.DTO
{
    /// <summary>
    /// What a client sends to log in: the database, the user's name and password and the client
    /// machine.
    /// </summary>
    public class CredenciaisDeUsuario
    {
        public string NomeDoBancoDeDados { get; set; }
        public string NomeDoUsuario { get; set; }
        public string SenhaDoUsuario { get; set; }
        public string NomeDoUsuarioNoWindows { get; set; }
        public string NomeDoComputadorCliente { get; set; }
        public string EnderecoIpDoComputadorCliente { get; set; }
    }
}
