using System;
using System.Collections.Generic;

namespace Domain.Administracao
{
    /// <summary>
    /// A process (a change waiting for approval, or already decided) on a record of some origin,
    /// with the events that were recorded on it. The key is given by the program
    /// (IProcessoRepository.ProximoIdDeProcesso), and a process never saved has no TimeStamp.
    /// </summary>
    public class ProcessoBO : BasicBO
    {
        private readonly List<EventoBO> eventos = new List<EventoBO>();

        public string Origem { get; set; }
        public int? IdOrigem { get; set; }
        public string Operacao { get; set; }
        public string Situacao { get; set; }
        public string DadosOriginais { get; set; }

        /// <summary>
        /// The events in the order they were added.
        /// </summary>
        public IEnumerable<EventoBO> Eventos
        {
            get
            {
                return eventos;
            }
        }

        public void AdicionaEventos(IEnumerable<EventoBO> novosEventos)
        {
            eventos.AddRange(novosEventos);
        }

        /// <summary>
        /// One event of a process: who did what and when, with the data and comments given.
        /// </summary>
        public class EventoBO : BasicBO
        {
            public int IdProcesso { get; set; }
            public int IdUsuario { get; set; }
            public DateTime DataEHora { get; set; }
            public string Dados { get; set; }
            public string Comentarios { get; set; }
        }
    }
}
