using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Which maintenances of the agenda to show: those due (DataPrevista) in the period, of one
    /// fixed-asset item when IdItemDeImobilizado is given, and only the pending ones when
    /// IsSomentePendentes. A missing date leaves that end of the period open.
    /// </summary>
    public class FiltroDaAgendaDeManutencoesDTO
    {
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
        public int? IdItemDeImobilizado { get; set; }
        public bool IsSomentePendentes { get; set; }
    }
}
