/*
 * Carries, as plain settable properties, everything one email needs: the SMTP server, port,
 * credentials and SSL flag, then sender, reply address, recipients, subject and body.
 */
using System.Collections.Generic;

namespace Infra.Email
{
    /// <summary>
    /// A message and the SMTP account that sends it.
    /// </summary>
    public class ParametrosDeEmail
    {
        public string ServidorSMTP { get; set; }
        public int Porta { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public bool IsSslHabilitado { get; set; }
        public string Remetente { get; set; }
        public string EmailParaResposta { get; set; }
        /// <summary>
        /// Starts as an empty list, not null, so recipients can be added without creating it.
        /// </summary>
        public List<string> Destinatarios { get; set; } = new List<string>();
        public string Assunto { get; set; }
        public string Corpo { get; set; }
    }
}
