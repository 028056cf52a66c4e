/*
 * Provides the obligation notification repository, built lazily on the first read of
 * NotificacoesDeObrigacoes and then returned from its field on every later read.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private NotificacaoDeObrigacaoRepository notificacoesDeObrigacoes;

        public INotificacaoDeObrigacaoRepository NotificacoesDeObrigacoes
        {
            get
            {
                return notificacoesDeObrigacoes ?? (notificacoesDeObrigacoes = new NotificacaoDeObrigacaoRepository());
            }
        }
    }
}
