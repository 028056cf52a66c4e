/*
 * Builds one MailMessage from the account parameters and the attachments, then sends it
 * synchronously through an SmtpClient. Any sending error reaches the caller.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace Infra.Email
{
    /// <summary>
    /// Sends a message through the SMTP server of its account, with the attachments given (none
    /// when null).
    /// </summary>
    public class EmailSender
    {
        public void Send(ParametrosDeEmail parametros, IEnumerable<Attachment> anexos)
        {
            // Disposing the MailMessage also disposes the attachments added to it, so they cannot
            // be reused after Send.
            using (var mensagem = new MailMessage())
            using (var cliente = new SmtpClient(parametros.ServidorSMTP, parametros.Porta))
            {
                mensagem.From = new MailAddress(parametros.Remetente);
                parametros.Destinatarios.ForEach(d => mensagem.To.Add(d));
                // Reply-To is set only when an address is given.
                if (!string.IsNullOrWhiteSpace(parametros.EmailParaResposta))
                    mensagem.ReplyToList.Add(parametros.EmailParaResposta);
                mensagem.Subject = parametros.Assunto;
                mensagem.Body = parametros.Corpo;
                foreach (var anexo in anexos ?? new List<Attachment>())
                    mensagem.Attachments.Add(anexo);

                cliente.EnableSsl = parametros.IsSslHabilitado;
                // Credentials are set only when a user name is present.
                if (!string.IsNullOrEmpty(parametros.Usuario))
                    cliente.Credentials = new NetworkCredential(parametros.Usuario, parametros.Senha);
                cliente.Send(mensagem);
            }
        }
    }
}
