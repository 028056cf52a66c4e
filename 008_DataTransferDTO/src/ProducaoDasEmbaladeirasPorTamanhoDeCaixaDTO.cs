/*
 * Reports packer production by box size: a list of box sizes, a separate size count and per-packer
 * rows. ContagemDeTamanhosDeCaixas is stored rather than derived from TamanhosDeCaixas.Count.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO
    {
        public List<TamanhoDeCaixaDTO> TamanhosDeCaixas { get; set; }
        public int ContagemDeTamanhosDeCaixas { get; set; }
        public List<ItemDTO> Itens { get; set; }

        public class ItemDTO
        {
            public int IdEmbaladeira { get; set; }
            public string NomeDaEmbaladeira { get; set; }
            /// <summary>
            /// Box counts and kilograms are separate arrays, and nothing here ties their lengths to
            /// each other or to the size count.
            /// </summary>
            public int[] ProducaoCaixas { get; set; }
            public decimal[] ProducaoKg { get; set; }
        }

        public class TamanhoDeCaixaDTO
        {
            /// <summary>
            /// Position is carried as an explicit field rather than implied by list order.
            /// </summary>
            public int Indice { get; set; }
            public decimal PesoLiquido { get; set; }
            public bool IsMista { get; set; }
        }


    }
}
