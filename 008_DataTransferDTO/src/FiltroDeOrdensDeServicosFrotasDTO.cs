using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Fleet service orders of the companies, opened in the period (each date optional).
    /// </summary>
    public class FiltroDeOrdensDeServicosFrotasDTO
    {
        public List<int> IdsEmpresas { get; set; } = new List<int>();
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
    }
}
