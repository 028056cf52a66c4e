using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Per packer and day: boxes and kg packed, the day's target, and the prize the prize policy
    /// in force that day gives for the kg packed.
    /// </summary>
    public class ProducaoEPremioDasEmbaladeirasDTO
    {
        public List<ItemDTO> Itens { get; set; }

        public class ItemDTO
        {
            public int IdEmbaladeira { get; set; }
            public string NomeDaEmbaladeira { get; set; }
            public DateTime Data { get; set; }
            public int ProducaoCaixas { get; set; }
            public decimal ProducaoKg { get; set; }
            public decimal MetaKg { get; set; }
            public decimal Premio { get; set; }
        }
    }
}
