using Dapper;
using DataAccess.Context;
using System;

namespace DataAccess.Reader
{
    public class BIEntradaDeMateriaPrimaPackingReader : BasicReader
    {
        /// <summary>
        /// One row per raw-material intake into a packing house, with its field and crop context.
        /// </summary>
        public class EntradaDeMateriaPrimaPackingFato 
        {
            public int IdEntrada { get; set; }
            public DateTime DataDaEntrada { get; set; }
            public int IdOrdemDeProducao { get; set; }
            public DateTime DataDaOrdemDeProducao { get; set; }
            public String SiglaDaPackingHouse { get; set; }
            public String NomeDaPackingHouse { get; set; }
            public String AnoAgricola { get; set; }
            public String Safra { get; set; }
            public String NomeDaFazenda { get; set; }
            public String CodigoDoTalhao { get; set; }
            public Decimal AreaDaLavoura { get; set; }
            public String NomeDaCultura { get; set; }
            public String NomeDaVariedade { get; set; }
            public Int32? CicloDaVariedade { get; set; }
            /// <summary>
            /// Container count and average weight are nullable, so a row may have no per-container
            /// figures.
            /// </summary>
            public Int32? NumeroDeContentores { get; set; }
            public Decimal? PesoMedioPorContentor { get; set; }
            /// <summary>
            /// Whole-number net weight, kept apart from the decimal per-container average.
            /// </summary>
            public Int32? PesoLiquidoTotal { get; set; }
        }
    }
}
