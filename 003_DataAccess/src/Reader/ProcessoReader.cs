/*
 * Reads one process with its event history for display. Process rows come from ProcessoDBView,
 * which already provides creation and last-update data for each process: event ids, timestamps and
 * the user ids and names. Event rows come from EventoDeProcessoEntity joined to the users table.
 * ConsultaProcesso combines the two: it looks up the process by id and, only if found, loads and
 * attaches its events. This differs from the stock item registration reader, whose process query
 * reads the entity table directly and has no creation or update fields.
 */
using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Helpers;
using Domain.interfaces;
using System.Linq;

namespace DataAccess.Reader
{
    public class ProcessoReader : BasicReader
    {
        /// <summary>
        /// Projects every row of the view. The creation and update users are built from view
        /// columns rather than by a join, so each DTO always gets two user objects even when the
        /// view's id or name values are empty. Eventos is left unset here.
        /// </summary>
        public IQueryable<ProcessoDTO> QueryProcessos => from processo in Db.GetTable<ProcessoDBView>()
                                                                          select new ProcessoDTO()
                                                                          {
                                                                              DataEHoraAtualizacao = processo.DataEHoraAtualizacao,
                                                                              DataEHoraCriacao = processo.DataEHoraCriacao,
                                                                              Id = processo.Id,
                                                                              IdOrigem = processo.IdOrigem,
                                                                              IdEventoAtualizacao = processo.IdEventoAtualizacao,
                                                                              IdEventoCriacao = processo.IdEventoCriacao,
                                                                              IdUsuarioAtualizacao = processo.IdUsuarioAtualizacao,
                                                                              IdUsuarioCriacao = processo.IdUsuarioCriacao,
                                                                              Origem = processo.Origem,
                                                                              Situacao = processo.Situacao,
                                                                              TimeStamp = processo.TimeStamp,
                                                                              Operacao = processo.Operacao,
                                                                              UsuarioAtualizacao = new ProcessoDTO.UsuarioDTO()
                                                                              {
                                                                                  Id = processo.IdUsuarioAtualizacao,
                                                                                  Nome = processo.NomeUsuarioAtualizacao,
                                                                              },
                                                                              UsuarioCriacao = new ProcessoDTO.UsuarioDTO()
                                                                              {
                                                                                  Id = processo.IdUsuarioCriacao,
                                                                                  Nome = processo.NomeUsuarioCriacao,
                                                                              },
                                                                          };

        /// <summary>
        /// Only events that have a matching user survive the inner join. The nested user object
        /// carries just the id and the name taken from the users table.
        /// </summary>
        public IQueryable<ProcessoDTO.EventoDTO> QueryEventos => from evento in Db.GetTable<EventoDeProcessoEntity>()
                                                                          join usuario in Db.GetTable<UsuarioEntity>()
                                                                              on evento.IdUsuario equals usuario.Id
                                                                          select new ProcessoDTO.EventoDTO()
                                                                          {
                                                                              Dados = evento.Dados,
                                                                              DataEHora = evento.DataEHora,
                                                                              Comentarios = evento.Comentarios,
                                                                              Id = evento.Id,
                                                                              IdProcesso = evento.IdProcesso,
                                                                              IdUsuario = evento.IdUsuario,
                                                                              TimeStamp = evento.TimeStamp,
                                                                              Usuario = new ProcessoDTO.UsuarioDTO()
                                                                              {
                                                                                  Id = usuario.Id,
                                                                                  Nome = usuario.Nome,
                                                                              },
                                                                          };

        /// <summary>
        /// Does the lookup in two steps because the process and its events come from different
        /// sources: the view for the header and the event table for the history. This returns null
        /// for an unknown id.
        /// </summary>
        public ProcessoDTO ConsultaProcesso(int idProcesso)
        {
            var processo = QueryProcessos
                .Where(p => p.Id == idProcesso)
                .FirstOrDefault();
            // Stops before the second query, so no event lookup runs for a missing process.
            if (processo == null)
                return null;
            // Loads the events with a separate query filtered by process id and gives no ordering,
            // so their sequence depends on the database. A process with no recorded events gets an
            // empty list.
            processo.Eventos = QueryEventos
                .Where(e=>e.IdProcesso == idProcesso)
                .ToList();
            return processo;
        }
    }
}
