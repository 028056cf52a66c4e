using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Selects accounted depreciations: a reference date range (inclusive, by day), an agricultural
    /// year and items; a null or empty field does not filter.
    /// </summary>
    public class FiltroDeDepreciacoesDTO
    {
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
        public int? IdAnoAgricola { get; set; }
        public List<int> IdsItensDeImobilizado { get; set; }
    }
}
