/*
 * Lists obligations still open or in progress that have no notice recorded since the start of a
 * given day, ordered by due date, and saves notices for them. Each saved notice queues two
 * inserts: a system notification for the user and a history row for the obligation. The history
 * rows are what the listing checks, so once they are submitted an obligation drops out for the
 * rest of that day. Inserts reach the database only when the context submits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants.Constants;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The agenda of obligations (AgendaDeObrigacao) and the notices given of them
    /// (HistoricoDeNotificacaoDeObrigacao, NotificacaoDoSistema).
    /// </summary>
    public class NotificacaoDeObrigacaoRepository : RepositoryBase, INotificacaoDeObrigacaoRepository
    {
        public List<ObrigacaoAgendadaBO> ListaObrigacoesNaoNotificadas(DateTime dia)
        {
            // Cutting the time off makes any notice from that same day count. With dia at 14:30, a
            // history row at 09:10 that day excludes the obligation, while one at 23:59 the day
            // before does not.
            var inicio = dia.Date;
            // The table is not enumerated here; used inside the Where it becomes a correlated
            // subquery in the same SQL statement.
            var historico = Db.GetTable<HistoricoDeNotificacaoDeObrigacaoEntity>();
            return Db.GetTable<AgendaDeObrigacaoEntity>().Cast<AgendaDeObrigacaoEntity>()
                     .Where(o => (o.Situacao == SituacaoDeObrigacao.EmAberto || o.Situacao == SituacaoDeObrigacao.EmAndamento)
                                 && !historico.Any(h => h.IdAgendaDeObrigacao == o.Id && h.DataEHora >= inicio))
                     .OrderBy(o => o.DataDeVencimento)
                     .Select(o => new ObrigacaoAgendadaBO
                     {
                         Id = o.Id,
                         TimeStamp = o.TimeStamp,
                         Descricao = o.Descricao,
                         DataDeVencimento = o.DataDeVencimento,
                         Situacao = o.Situacao,
                         IdUsuarioResponsavel = o.IdUsuarioResponsavel,
                         DiasDeAntecedencia = o.DiasDeAntecedencia
                     })
                     .ToList();
        }

        /// <summary>
        /// An empty sequence queues nothing. Each notice gives a notification and a history row
        /// that share DataEHora, IdUsuario and Mensagem, and the history row carries the obligation
        /// id that ListaObrigacoesNaoNotificadas tests.
        /// </summary>
        public void SalvaNotificacoes(IEnumerable<NotificacaoDeObrigacaoBO> notificacoes)
        {
            foreach (var notificacao in notificacoes)
            {
                Db.GetTable<NotificacaoDoSistemaEntity>().InsertOnSubmit(new NotificacaoDoSistemaEntity
                {
                    DataEHora = notificacao.DataEHora,
                    Titulo = notificacao.Titulo,
                    Mensagem = notificacao.Mensagem,
                    IdUsuario = notificacao.IdUsuario,
                    DataDeExpiracao = notificacao.DataDeExpiracao
                });
                var historico = new HistoricoDeNotificacaoDeObrigacaoEntity
                {
                    IdAgendaDeObrigacao = notificacao.IdAgendaDeObrigacao,
                    DataEHora = notificacao.DataEHora,
                    IdUsuario = notificacao.IdUsuario,
                    Mensagem = notificacao.Mensagem
                };
                // The notice's handler is told of every property change the history row raises
                // after this point, and stays attached for as long as the row object lives.
                historico.PropertyChanged += notificacao.EntityChanged;
                Db.GetTable<HistoricoDeNotificacaoDeObrigacaoEntity>().InsertOnSubmit(historico);
            }
        }
    }
}
