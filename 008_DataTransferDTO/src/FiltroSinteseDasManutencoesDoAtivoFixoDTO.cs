using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Selects the maintenances summed up: a date range (inclusive, by day), an agricultural year and
    /// items; a null or empty field does not filter.
    /// </summary>
    public class FiltroSinteseDasManutencoesDoAtivoFixoDTO
    {
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
        public int? IdAnoAgricola { get; set; }
        public List<int> IdsItensDeImobilizado { get; set; }
    }
}
