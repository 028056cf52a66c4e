using System;

namespace Domain.Frota
{
    /// <summary>
    /// A maintenance of the agenda: due on DataPrevista by its plan's rule, done on DataRealizada
    /// (null while pending).
    /// </summary>
    public class ManutencaoAgendadaBO : BasicBO
    {
        public int IdRegraDeManutencao { get; set; }
        public int IdItemDeImobilizado { get; set; }
        public string Descricao { get; set; }
        public DateTime DataPrevista { get; set; }
        public DateTime? DataRealizada { get; set; }
    }
}
