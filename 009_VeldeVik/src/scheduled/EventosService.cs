using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataAccess.Context;
using Domain.Evento;

namespace BusinessObjects.service
{
    /// <summary>
    /// Publishes the stock card events (FichaDeEstoqueBO.Recalcula) that the services hand over
    /// after their commit: each event ends up in the EventoDeEstoque table of its database. Events
    /// the caller already saved in its own transaction (they have an Id) are left as they are; the
    /// others are saved here, in a transaction of their own, off the caller's thread. A database
    /// that fails keeps its events for the next run.
    /// </summary>
    public static class EventosService
    {
        private static readonly TimeSpan intervalo = TimeSpan.FromMinutes(1);
        private static readonly object trava = new object();
        private static readonly List<KeyValuePair<string, EventoBO>> pendentes = new List<KeyValuePair<string, EventoBO>>();

        public static Timer Timer { get; private set; }

        /// <summary>
        /// Starts publishing, at once for what was handed over before and then after every
        /// IncluiEventos. Only the first call starts it.
        /// </summary>
        public static void Inicializa()
        {
            lock (trava)
            {
                if (Timer != null) return;
                Timer = new Timer(execute, null, TimeSpan.Zero, intervalo);
            }
        }

        /// <summary>
        /// Hands over the events of a committed transaction on the database.
        /// </summary>
        public static void IncluiEventos(string nomeDoBancoDeDados, List<EventoBO> eventos)
        {
            if (eventos == null || !eventos.Any()) return;
            lock (trava)
            {
                pendentes.AddRange(eventos.Select(e => new KeyValuePair<string, EventoBO>(nomeDoBancoDeDados, e)));
                novos = true;
                Timer?.Change(TimeSpan.Zero, intervalo);
            }
        }

        private static readonly object execucao = new object();
        private static bool novos;

        static void execute(object stateInfo)
        {
            // A run still going takes the events handed over meanwhile along, in one more round;
            // what came in as it finished is looked at once the run has let go.
            while (Monitor.TryEnter(execucao))
            {
                try
                {
                    while (publica()) { }
                }
                finally
                {
                    Monitor.Exit(execucao);
                }
                lock (trava)
                {
                    if (!novos) return;
                }
            }
        }

        /// <summary>
        /// Saves what is pending; tells whether new events came in meanwhile.
        /// </summary>
        static bool publica()
        {
            List<KeyValuePair<string, EventoBO>> lote;
            lock (trava)
            {
                lote = pendentes.ToList();
                pendentes.Clear();
                novos = false;
            }

            foreach (var banco in lote.GroupBy(p => p.Key))
            {
                var eventos = banco.Select(p => p.Value).Where(e => e.Id == 0).ToList();
                if (!eventos.Any()) continue;
                try
                {
                    WorkingUnit.InitWithoutSession(banco.Key);
                    WorkingUnit.StartTransaction();

                    var repositorio = new Repositorio();
                    repositorio.Eventos.SalvaEventos(eventos);
                    repositorio.SubmitChanges();

                    WorkingUnit.CommitTransaction();
                }
                catch (Exception ex)
                {
                    WorkingUnit.RollbackTransaction();
                    // Ids a submit gave before the rollback are void: the events are saved again.
                    eventos.ForEach(e => e.Id = 0);
                    lock (trava)
                    {
                        pendentes.AddRange(eventos.Select(e => new KeyValuePair<string, EventoBO>(banco.Key, e)));
                    }
                    LoggerWriter.Write($"Falha ao publicar {eventos.Count} evento(s) de estoque do banco {banco.Key} - {ex.Message}");
                }
                finally
                {
                    WorkingUnit.FinalizeWork();
                }
            }
            lock (trava)
            {
                return novos;
            }
        }
    }
}
