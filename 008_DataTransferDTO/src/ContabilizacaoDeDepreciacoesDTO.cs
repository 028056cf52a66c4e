using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The depreciations to account: the items' quota of the period of DataDeReferencia, in the given
    /// agricultural year or else the year of that date.
    /// </summary>
    public class ContabilizacaoDeDepreciacoesDTO
    {
        public int? IdAnoAgricola { get; set; }
        public DateTime DataDeReferencia { get; set; }
        public List<int> IdsItensDeImobilizado { get; set; }
    }
}
