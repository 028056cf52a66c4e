/*
 * Plain properties of one depreciation entry, with the item's description and a formatted year
 * beside their ids, and no logic.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An accounted depreciation of a fixed-asset item.
    /// </summary>
    public class DepreciacaoDTO
    {
        public int Id { get; set; }
        public int IdItemDeImobilizado { get; set; }
        public string DescricaoDoItem { get; set; }
        public int IdAnoAgricola { get; set; }
        /// <summary>
        /// AnoFormatado is text kept beside the numeric IdAnoAgricola.
        /// </summary>
        public string AnoFormatado { get; set; }
        public DateTime DataDeReferencia { get; set; }
        public decimal Valor { get; set; }
    }
}
