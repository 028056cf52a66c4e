using System;
using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    /// <summary>
    /// The agenda of obligations and the notices given of them.
    /// </summary>
    public interface INotificacaoDeObrigacaoRepository
    {
        /// <summary>
        /// Open obligations ("Em aberto", "Em andamento") not yet notified on the day.
        /// </summary>
        List<ObrigacaoAgendadaBO> ListaObrigacoesNaoNotificadas(DateTime dia);

        /// <summary>
        /// Queues each notice as a system notice to its user and a row of the history; the
        /// history's Id comes back after SubmitChanges.
        /// </summary>
        void SalvaNotificacoes(IEnumerable<NotificacaoDeObrigacaoBO> notificacoes);
    }
}
