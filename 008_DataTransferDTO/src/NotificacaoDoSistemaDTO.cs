using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A notice shown to the users: to one user, to the users of one profile, or to all.
    /// </summary>
    public class NotificacaoDoSistemaDTO
    {
        public int Id { get; set; }
        public DateTime DataEHora { get; set; }
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
    }
}
