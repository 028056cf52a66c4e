using System;

namespace Domain.Nuntec
{
    /// <summary>
    /// One entry of the Nuntec sync log: when it ran, what it received (Dados, the fuelings XML or
    /// "Sem dados") and, for a failed run, the error (Excecoes).
    /// </summary>
    public class EventoNuntecBO : BasicBO
    {
        public DateTime DataEHora { get; set; }

        public string Origem { get; set; }

        public string Dados { get; set; }

        public string Excecoes { get; set; }
    }
}
