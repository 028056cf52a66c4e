using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Period (by order date) and packing house of the production by plot.
    /// </summary>
    public class FiltroDaProducaoPorParcelaDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int IdPackingHouse { get; set; }
    }
}
