/*
 * Reads the system notices a user should see now, filtering by recipient and expiry in the query
 * and projecting each row to a DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class NotificacaoDoSistemaReader : BasicReader
    {
        /// <summary>
        /// The notices not yet expired addressed to the user, to the user's profile or to all,
        /// newest first.
        /// </summary>
        public List<NotificacaoDoSistemaDTO> ListaNotificacoes(int idUsuario, int idPerfil)
        {
            // Taken once so every row is compared with the same instant; a notice expiring exactly
            // now is excluded, since the test is strictly greater.
            DateTime agora = DateTime.Now;
            // A null user or profile matches any value; Id breaks ties between notices with equal
            // timestamps.
            return Db.GetTable<NotificacaoDoSistemaEntity>().Cast<NotificacaoDoSistemaEntity>()
                     .Where(n => (n.IdUsuario == null || n.IdUsuario == idUsuario) && (n.IdPerfil == null || n.IdPerfil == idPerfil)
                                 && (n.DataDeExpiracao == null || n.DataDeExpiracao > agora))
                     .OrderByDescending(n => n.DataEHora).ThenByDescending(n => n.Id)
                     .Select(n => new NotificacaoDoSistemaDTO { Id = n.Id, DataEHora = n.DataEHora, Titulo = n.Titulo, Mensagem = n.Mensagem })
                     .ToList();
        }
    }
}
