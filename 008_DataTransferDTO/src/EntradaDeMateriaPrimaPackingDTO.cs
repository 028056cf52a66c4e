using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Raw material received for a production order from one field: the containers and the net
    /// weight (whole kg).
    /// </summary>
    public class EntradaDeMateriaPrimaPackingDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public int IdOrdemDeProducao { get; set; }
        public int IdLavoura { get; set; }
        public DateTime DataDaEntrada { get; set; }
        public int? NumeroDeContentores { get; set; }
        public decimal? PesoMedioPorContentor { get; set; }
        public int? PesoLiquido { get; set; }
    }
}
