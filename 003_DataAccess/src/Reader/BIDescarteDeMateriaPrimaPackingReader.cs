/*
 * Reads packing-house raw material discards for a date range with one hand-written SQL query run
 * through Dapper on the context's own connection and transaction. Dapper maps each row onto the
 * nested fact class by column name, which is why every selected column carries an alias that
 * matches a property. The fact class then adds the three discard amounts into a total in memory.
 */
using Dapper;
using DataAccess.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    public class BIDescarteDeMateriaPrimaPackingReader : BasicReader
    {
        /// <summary>
        /// The discards of the production orders launched from dataInicial to dataFinal, both days
        /// included, with the order's packing house; by order date and then by discard.
        /// </summary>
        public List<DescarteDeMateriaPrimaPackingFato> ListaDescartes(DateTime dataInicial, DateTime dataFinal)
        {
            // The inner join leaves out any discard whose production order row is missing. The
            // left join keeps orders with no packing house, and their sigla and name come back
            // null. The date filter applies to the order's launch date, not to the discard itself.
            const string sql = @"
SELECT [d].[Id] AS [IdDescarte], [d].[IdOrdemDeProducao], [o].[DataDeLancamento] AS [DataDaOrdemDeProducao],
       [p].[Sigla] AS [SiglaDaPackingHouse], [p].[Nome] AS [NomeDaPackingHouse],
       [d].[DescartePreLimpeza] AS [DescarteDePreLimpeza], [d].[DescarteDeColheita], [d].[DescarteDeEmbalamento]
FROM [DescarteDeMateriaPrimaPacking] [d]
INNER JOIN [OrdemDeProducaoPacking] [o] ON [o].[Id] = [d].[IdOrdemDeProducao]
LEFT OUTER JOIN [PackingHouse] [p] ON [p].[Id] = [o].[IdPackingHouse]
WHERE [o].[DataDeLancamento] >= @dataInicial AND [o].[DataDeLancamento] < @diaSeguinteAoFinal
ORDER BY [o].[DataDeLancamento], [d].[Id]";
            // Both bounds are cut to midnight, and the query uses the start of the day after
            // dataFinal as an exclusive limit. For example, a dataFinal of 15:30 on some day
            // becomes 00:00 of the next day, so an order launched at 23:59 on the final day is
            // still included.
            return Db.Connection.Query<DescarteDeMateriaPrimaPackingFato>(sql, new { dataInicial = dataInicial.Date, diaSeguinteAoFinal = dataFinal.Date.AddDays(1) }, Db.Transaction).ToList();
        }

        /// <summary>
        /// Flat row shape for BI use. Its property names must stay equal to the SQL aliases above
        /// or Dapper leaves those properties at their defaults.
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
            /// Counts each null amount as zero. For example, pre-cleaning 2.5, harvest null and
            /// packing 1.0 give 3.5. The total is computed on every read and is never stored.
            /// </summary>
            public Decimal DescarteTotal => DescarteDePreLimpeza.GetValueOrDefault() + DescarteDeColheita.GetValueOrDefault() + DescarteDeEmbalamento.GetValueOrDefault();
        }
    }
}
