using System;
using System.Linq;
using System.Threading;
using DataAccess.Context;

namespace VeldeVik.scheduled
{
    /// <summary>
    /// Notifies the users of the obligations assigned to them (AGENDA DE OBRIGAÇÕES): once a day,
    /// from the notice period before the due date while the obligation is open, a system notice to
    /// the responsible user, recorded in the notices' history.
    /// </summary>
    public class NotificacoesDeObrigacoesService
    {
        public static Timer Timer { get; private set; }

        /// <summary>
        /// Only the first call starts the timer: 20 minutes after the start, so it does not meet
        /// the synchronizations' first runs, and then every hour; an obligation notified on the
        /// day is not notified again that day.
        /// </summary>
        public static void Inicializa()
        {
            if (Timer != null) return;
            Timer = new Timer(execute, null, new TimeSpan(0, 20, 0), new TimeSpan(1, 0, 0));
        }

        static void execute(object stateInfo)
        {
            // Each database gets its own transaction; a failure rolls back and logs only that
            // database.
            foreach (var name in new ContextParametersService().Read().DatabaseNames)
            {
                try
                {
                    WorkingUnit.InitWithoutSession(name);
                    WorkingUnit.StartTransaction();

                    var repo = new Repositorio();
                    var hoje = DateTime.Today;
                    var notificacoes = repo.NotificacoesDeObrigacoes.ListaObrigacoesNaoNotificadas(hoje)
                                           .Select(o => o.Notifica(hoje))
                                           .Where(n => n != null)
                                           .ToList();
                    if (notificacoes.Any())
                    {
                        repo.NotificacoesDeObrigacoes.SalvaNotificacoes(notificacoes);
                        repo.SubmitChanges();
                        new TransacaoRealizadaService().Salva(Constants.Constants.Tela.HistoricoDeNotificacaoDeObrigacao, "INCLUSÃO", notificacoes.Select(n => n.Id).ToList());
                    }

                    WorkingUnit.CommitTransaction();
                }
                catch (Exception ex)
                {
                    WorkingUnit.RollbackTransaction();
                    LoggerWriter.Write($"Falha na notificação de obrigações - {name} - {ex.Message}");
                }
                finally
                {
                    WorkingUnit.FinalizeWork();
                }
            }
        }
    }
}
