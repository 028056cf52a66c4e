using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Period (by scan date) and packing house of the packers' production and prize report.
    /// </summary>
    public class FiltroDaProducaoEPremioDasEmbaladeirasDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int IdPackingHouse { get; set; }
    }
}
