/*
 * Lists production rows, each tying a pallet of a dated order to an optional plot, with product,
 * category, box count and kilograms.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class ProducaoPorParcelaDTO
    {
        public List<ItemDTO> Itens { get; set; }

        public class ItemDTO
        {
            /// <summary>
            /// Nullable, so a row may have no plot.
            /// </summary>
            public int? IdTalhao { get; set; }
            public string CodigoDoTalhao { get; set; }
            public DateTime DataDaOrdem { get; set; }
            public int IdOrdem { get; set; }
            public int IdPallet { get; set; }
            public int NumeroDoPallet { get; set; }
            public string NomeDoProduto { get; set; }
            public string Categoria { get; set; }
            /// <summary>
            /// Boxes are decimal here, unlike the integer box counts in the packer ranking.
            /// </summary>
            public decimal Caixas { get; set; }
            public decimal Kg { get; set; }
        }
    }
}
