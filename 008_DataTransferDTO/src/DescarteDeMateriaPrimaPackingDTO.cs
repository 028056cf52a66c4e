using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Raw material discarded in a production order, in kg per stage; a stage not weighed is null.
    /// </summary>
    public class DescarteDeMateriaPrimaPackingDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public int IdOrdemDeProducao { get; set; }
        public decimal? DescartePreLimpeza { get; set; }
        public decimal? DescarteDeColheita { get; set; }
        public decimal? DescarteDeEmbalamento { get; set; }
    }
}
