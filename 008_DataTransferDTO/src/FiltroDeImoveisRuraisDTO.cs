using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Selects rural properties by company (null: every company); inactive ones only when asked.
    /// </summary>
    public class FiltroDeImoveisRuraisDTO
    {
        public int? IdEmpresa { get; set; }
        public bool IncluirInativos { get; set; }
    }
}
