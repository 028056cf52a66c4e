using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Supplier invoices entered in a period, of some companies (when IsFiltrarEmpresas) and of
    /// some suppliers (all when the list is empty).
    /// </summary>
    public class FiltroDeNotasFiscaisDeEntradaDTO
    {
        public PeriodoDTO Periodo { get; set; }
        public bool IsFiltrarEmpresas { get; set; }
        public List<int> IdsEmpresas { get; set; } = new List<int>();
        public List<int> IdsFornecedores { get; set; } = new List<int>();
    }
}
