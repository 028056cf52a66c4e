/*
 * Reads raw material intakes at the packing houses for a date range with one SQL query run through
 * Dapper on the context's connection and transaction. Each intake row is widened with its
 * production order, packing house and the crop field it came from, including agricultural year,
 * farm, plot, crop and variety. Columns are aliased so that Dapper can fill the nested fact class
 * by name. Unlike the discard reader, the date range applies to the intake's own entry date.
 */
using Dapper;
using DataAccess.Context;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class BIEntradaDeMateriaPrimaPackingReader : BasicReader
    {
        /// <summary>
        /// The raw material intakes from dataInicial to dataFinal, both days included, with their
        /// order, packing house and the field they came from; by date of entry and then by intake.
        /// </summary>
        public List<EntradaDeMateriaPrimaPackingFato> ListaEntradas(DateTime dataInicial, DateTime dataFinal)
        {
            // The inner joins to the order and to Lavoura drop any intake that lacks either one.
            // Every other lookup is a left join, so a missing packing house, year, farm, plot,
            // crop or variety leaves only that field null and keeps the row.
            const string sql = @"
SELECT [e].[Id] AS [IdEntrada], [e].[DataDaEntrada], [e].[IdOrdemDeProducao], [o].[DataDeLancamento] AS [DataDaOrdemDeProducao],
       [p].[Sigla] AS [SiglaDaPackingHouse], [p].[Nome] AS [NomeDaPackingHouse],
       [a].[AnoFormatado] AS [AnoAgricola], [l].[Safra], [f].[Nome] AS [NomeDaFazenda], [t].[Codigo] AS [CodigoDoTalhao],
       [l].[Area] AS [AreaDaLavoura], [c].[Nome] AS [NomeDaCultura], [v].[Nome] AS [NomeDaVariedade], [v].[Ciclo] AS [CicloDaVariedade],
       [e].[NumeroDeContentores], [e].[PesoMedioPorContentor], [e].[PesoLiquido] AS [PesoLiquidoTotal]
FROM [EntradaDeMateriaPrimaPacking] [e]
INNER JOIN [OrdemDeProducaoPacking] [o] ON [o].[Id] = [e].[IdOrdemDeProducao]
INNER JOIN [Lavoura] [l] ON [l].[Id] = [e].[IdLavoura]
LEFT OUTER JOIN [PackingHouse] [p] ON [p].[Id] = [o].[IdPackingHouse]
LEFT OUTER JOIN [AnoAgricola] [a] ON [a].[Id] = [l].[IdAnoAgricola]
LEFT OUTER JOIN [Fazenda] [f] ON [f].[Id] = [l].[IdFazenda]
LEFT OUTER JOIN [Talhao] [t] ON [t].[Id] = [l].[IdTalhao]
LEFT OUTER JOIN [Cultura] [c] ON [c].[Id] = [l].[IdCultura]
LEFT OUTER JOIN [Variedade] [v] ON [v].[Id] = [l].[IdVariedade]
WHERE [e].[DataDaEntrada] >= @dataInicial AND [e].[DataDaEntrada] < @diaSeguinteAoFinal
ORDER BY [e].[DataDaEntrada], [e].[Id]";
            // The range is half-open on whole days. dataInicial is cut to midnight, and the limit
            // is midnight after dataFinal. An intake recorded at 18:00 on the final day is
            // therefore included, while anything at 00:00 of the following day is not.
            return Db.Connection.Query<EntradaDeMateriaPrimaPackingFato>(sql, new { dataInicial = dataInicial.Date, diaSeguinteAoFinal = dataFinal.Date.AddDays(1) }, Db.Transaction).ToList();
        }

        /// <summary>
        /// One row per intake. Its property names mirror the SQL aliases, so renaming either side
        /// breaks the mapping without any error.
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
            /// <summary>
            /// Non-nullable, unlike the counts and weights below, which the query passes through as
            /// stored.
            /// </summary>
            public Decimal AreaDaLavoura { get; set; }
            public String NomeDaCultura { get; set; }
            public String NomeDaVariedade { get; set; }
            public Int32? CicloDaVariedade { get; set; }
            public Int32? NumeroDeContentores { get; set; }
            public Decimal? PesoMedioPorContentor { get; set; }
            /// <summary>
            /// Filled from the intake's PesoLiquido column through the alias; nothing is computed
            /// here from the container count or the mean weight.
            /// </summary>
            public Int32? PesoLiquidoTotal { get; set; }
        }
    }
}
