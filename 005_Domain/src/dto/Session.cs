using System;
using DataTransfer.DTO;

namespace Domain.dto
{
    /// <summary>
    /// A user's session: the database it works on, the user and the client machine. Several
    /// holders may share one session; NumeroDeLogins counts them.
    /// </summary>
    public class Session
    {
        public string SessionId { get; set; }

        public string NomeDoBancoDeDados { get; set; }

        public UsuarioDTO Usuario { get; set; }

        public int NumeroDeLogins { get; set; }

        public string NomeDoComputadorCliente { get; set; }

        public string EnderecoIpDoComputadorCliente { get; set; }

        public DateTime DataEHoraDeInicio { get; set; }
    }
}
