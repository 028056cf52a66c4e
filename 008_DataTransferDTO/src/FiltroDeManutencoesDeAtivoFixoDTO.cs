using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Selects maintenances of the fixed assets: a date range (inclusive, by day), an agricultural
    /// year and items; a null or empty field does not filter.
    /// </summary>
    public class FiltroDeManutencoesDeAtivoFixoDTO
    {
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
        public int? IdAnoAgricola { get; set; }
        public List<int> IdsItensDeImobilizado { get; set; }
    }
}
