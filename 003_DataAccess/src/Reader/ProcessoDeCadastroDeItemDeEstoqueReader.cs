/*
 * Reads stock item registration processes and their history of events. The two query properties
 * project the ProcessoEntity and EventoDeProcessoEntity tables into DTOs, and events carry the
 * acting user's id and name. ConsultaProcesso uses them in sequence: it first fetches one process,
 * and only if that exists does it run a second query for its events. It then attaches them to the
 * DTO, so one lookup costs up to two round trips.
 */
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Helpers;
using Domain.interfaces;
using System.Linq;

namespace DataAccess.Reader
{
    public class ProcessoDeCadastroDeItemDeEstoqueReader : BasicReader
    {
        /// <summary>
        /// Covers every row of the process table, with no filter on operation or origin. The
        /// projection leaves Eventos unset, so callers using this property directly get processes
        /// without events.
        /// </summary>
        public IQueryable<ProcessoDeCadastroDeItemDeEstoqueDTO> QueryProcessos => from processo in Db.GetTable<ProcessoEntity>()
                                                                          select new ProcessoDeCadastroDeItemDeEstoqueDTO()
                                                                          {
                                                                              DadosOriginais = processo.DadosOriginais,
                                                                              Id = processo.Id,
                                                                              IdOrigem = processo.IdOrigem,
                                                                              Operacao = processo.Operacao,
                                                                              Origem = processo.Origem,
                                                                              Situacao = processo.Situacao,
                                                                              TimeStamp = processo.TimeStamp,
                                                                          };

        /// <summary>
        /// The inner join with the users table drops any event whose IdUsuario has no user row.
        /// Usuario is a nested DTO with only the id and the name.
        /// </summary>
        public IQueryable<ProcessoDeCadastroDeItemDeEstoqueDTO.EventoDTO> QueryEventos => from evento in Db.GetTable<EventoDeProcessoEntity>()
                                                                          join usuario in Db.GetTable<UsuarioEntity>()
                                                                              on evento.IdUsuario equals usuario.Id
                                                                          select new ProcessoDeCadastroDeItemDeEstoqueDTO.EventoDTO()
                                                                          {
                                                                              Comentarios = evento.Comentarios,
                                                                              Dados = evento.Dados,
                                                                              DataEHora = evento.DataEHora,
                                                                              Id = evento.Id,
                                                                              IdProcesso = evento.IdProcesso,
                                                                              IdUsuario = evento.IdUsuario,
                                                                              TimeStamp = evento.TimeStamp,
                                                                              Usuario = new ProcessoDeCadastroDeItemDeEstoqueDTO.UsuarioDTO()
                                                                              {
                                                                                  Id = usuario.Id,
                                                                                  Nome = usuario.Nome,
                                                                              },
                                                                          };

        /// <summary>
        /// Returns null without querying events when the id does not exist.
        /// </summary>
        public ProcessoDeCadastroDeItemDeEstoqueDTO ConsultaProcesso(int idProcesso)
        {
            var processo = QueryProcessos
                .Where(p => p.Id == idProcesso)
                .FirstOrDefault();
            if (processo == null)
                return null;
            // The events come in the order the database returns them, since no ordering is
            // applied. A process with no events gets an empty list, not null.
            processo.Eventos = QueryEventos
                .Where(e => e.IdProcesso == idProcesso)
                .ToList();
            return processo;
        }
    }
}
