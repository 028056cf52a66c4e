using Dapper;
using DataAccess.Context;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    public class BIDescarteDeMateriaPrimaPackingReader : BasicReader
    {
        /// <summary>
        /// One row per discard record of a production order, for BI reporting.
        /// </summary>
        public class DescarteDeMateriaPrimaPackingFato
        {
            public int IdDescarte { get; set; }
            public int IdOrdemDeProducao { get; set; }
            public DateTime DataDaOrdemDeProducao { get; set; }
            public String SiglaDaPackingHouse { get; set; }
            public String NomeDaPackingHouse { get; set; }
            public Decimal? DescarteDePreLimpeza { get; set; }
            public Decimal? DescarteDeColheita { get; set; }
            public Decimal? DescarteDeEmbalamento { get; set; }
            /// <summary>
            /// Missing stages count as zero: 2.5 pre-cleaning, null harvest and 1.0 packing give
            /// 3.5.
            /// </summary>
            public Decimal DescarteTotal => DescarteDePreLimpeza.GetValueOrDefault() + DescarteDeColheita.GetValueOrDefault() + DescarteDeEmbalamento.GetValueOrDefault();
        }
    }
}
