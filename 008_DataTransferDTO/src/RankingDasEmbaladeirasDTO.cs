/*
 * Holds a ranking of packers by boxes and kilograms, with change notification woven in.
 */
using PropertyChanged;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    [AddINotifyPropertyChangedInterface]
    public class RankingDasEmbaladeirasDTO
    {
        /// <summary>
        /// Starts as an empty list, so readers see null only if a caller assigns it.
        /// </summary>
        public List<EmbaladeiraDTO> Embaladeiras { get; set; } = new List<EmbaladeiraDTO>();

        public class EmbaladeiraDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public int ProducaoCaixas { get; set; }
            public decimal ProducaoKg { get; set; }
        }
    }
}
