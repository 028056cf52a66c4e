using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Period (by scan date) and packing house of the packers' production by box size.
    /// </summary>
    public class FiltroDaProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int IdPackingHouse { get; set; }
    }
}
