using System;
using System.Collections.Generic;
using System.Threading;

namespace BusinessObjects.service
{
    /// <summary>
    /// Schedules the jobs of the service that nothing else starts: the daily updates of the euro
    /// and pound rates from Banco Central. Each updater is called every hour and does its work at
    /// most once a day, once the bank's closing rate is out; a failed call is tried again at the
    /// next hour.
    /// </summary>
    public static class AgendaManager
    {
        private static readonly TimeSpan periodicidade = new TimeSpan(1, 0, 0); // 1 hora

        public static List<Timer> Timers { get; private set; }

        /// <summary>
        /// Only the first call starts the timers. The updaters start 5 and 6 minutes after the
        /// service, so they do not run at the same time as each other.
        /// </summary>
        public static void Inicializa()
        {
            if (Timers != null) return;
            Timers = new List<Timer>
            {
                new Timer(new AtualizadorDoEuro().Executa, null, new TimeSpan(0, 5, 0), periodicidade),
                new Timer(new AtualizadorDaLibra().Executa, null, new TimeSpan(0, 6, 0), periodicidade)
            };
        }
    }
}
