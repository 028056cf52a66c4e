using System;
using System.Data.Linq.Mapping;

namespace Domain.view
{
    /// <summary>
    /// Read-only view of the discounts per load, as RelatorioDescontoPorCargaReader reads it; no key is declared.
    /// </summary>
    [Table(Name = "view_descontoPorCarga")]
    public class ViewDescontoPorCarga
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdCultura { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdAnoAgricola { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdEmpresa { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataDaSaida { get; set; }
    }
}
