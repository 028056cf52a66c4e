/*
 * Accumulates budgeted and actual amounts per account and month, then derives each month's
 * difference and percentage. Each VerbaDTO keeps four twelve-slot arrays, filled through Soma or
 * through the numbered Valor properties, which read and write the same slots. Calcula must run
 * after all amounts are in, because it overwrites the derived arrays of every account in Verbas
 * and nothing recomputes them afterwards.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Budget against actual, per account (Verba) and month of the year: what was budgeted, what was
    /// posted, their difference and the percentage of the budget that was posted.
    /// </summary>
    public class OrcadoRealizadoDTO
    {
        /// <summary>
        /// Starts as an empty list, so Calcula on a fresh object loops over nothing; assigning null
        /// here would make Calcula throw.
        /// </summary>
        public List<VerbaDTO> Verbas { get; set; } = new List<VerbaDTO>();

        /// <summary>
        /// Fills each month's difference (actual minus budget) and percentage (actual over budget,
        /// 0 where nothing was budgeted).
        /// </summary>
        public void Calcula()
        {
            // Always walks all twelve months of every account, so months with no amounts end with
            // a difference of 0 and a percentage of 0.
            foreach (var verba in Verbas)
                for (int m = 0; m < 12; m++)
                {
                    // Example: a budget of 200 and an actual of 150 give -50; a negative value
                    // means less was posted than budgeted.
                    verba.diferenca[m] = verba.realizado[m] - verba.orcado[m];
                    // Continuing the example, 150 / 200 * 100 gives 75, with no rounding, so 1 / 3
                    // * 100 yields 33.33 with many digits. A month with a budget of 0 and an
                    // actual of 40 reports 0, so the division never runs on a zero divisor.
                    verba.percentagem[m] = verba.orcado[m] != 0m ? verba.realizado[m] / verba.orcado[m] * 100m : 0m;
                }
        }

        /// <summary>
        /// One account's row: the arrays below are the storage, and the numbered properties are
        /// only views over them.
        /// </summary>
        public class VerbaDTO
        {
            /// <summary>
            /// Index 0 is January. readonly fixes the array reference but not its slots, which
            /// Soma, the setters and Calcula all write.
            /// </summary>
            internal readonly decimal[] orcado = new decimal[12];
            internal readonly decimal[] realizado = new decimal[12];
            /// <summary>
            /// Like percentagem, this is only meaningful after Calcula; before that, or after later
            /// changes to orcado or realizado, it holds zeros or stale values.
            /// </summary>
            internal readonly decimal[] diferenca = new decimal[12];
            internal readonly decimal[] percentagem = new decimal[12];

            public int IdConta { get; set; }
            public string DescricaoDaConta { get; set; }

            /// <summary>
            /// Adds to the budgeted or the actual value of a month (1 to 12).
            /// </summary>
            public void Soma(int mes, decimal valorOrcado, decimal valorRealizado)
            {
                // Adds rather than assigns, so two calls for month 3 with budgets 10 and 5 leave
                // 15; a mes outside 1 to 12 indexes outside the array and throws.
                orcado[mes - 1] += valorOrcado;
                // Both amounts are added on every call, so pass 0 for the one that should not
                // change.
                realizado[mes - 1] += valorRealizado;
            }

            /// <summary>
            /// Setting a ValorOrcado property replaces the month's amount and discards whatever
            /// Soma had accumulated in that slot.
            /// </summary>
            public decimal ValorOrcado01 { get => orcado[0]; set => orcado[0] = value; }
            public decimal ValorOrcado02 { get => orcado[1]; set => orcado[1] = value; }
            public decimal ValorOrcado03 { get => orcado[2]; set => orcado[2] = value; }
            public decimal ValorOrcado04 { get => orcado[3]; set => orcado[3] = value; }
            public decimal ValorOrcado05 { get => orcado[4]; set => orcado[4] = value; }
            public decimal ValorOrcado06 { get => orcado[5]; set => orcado[5] = value; }
            public decimal ValorOrcado07 { get => orcado[6]; set => orcado[6] = value; }
            public decimal ValorOrcado08 { get => orcado[7]; set => orcado[7] = value; }
            public decimal ValorOrcado09 { get => orcado[8]; set => orcado[8] = value; }
            public decimal ValorOrcado10 { get => orcado[9]; set => orcado[9] = value; }
            public decimal ValorOrcado11 { get => orcado[10]; set => orcado[10] = value; }
            public decimal ValorOrcado12 { get => orcado[11]; set => orcado[11] = value; }
            /// <summary>
            /// Uses the same slots as Soma's actual amounts; a change here does not reach the
            /// difference or the percentage until Calcula runs again.
            /// </summary>
            public decimal ValorRealizado01 { get => realizado[0]; set => realizado[0] = value; }
            public decimal ValorRealizado02 { get => realizado[1]; set => realizado[1] = value; }
            public decimal ValorRealizado03 { get => realizado[2]; set => realizado[2] = value; }
            public decimal ValorRealizado04 { get => realizado[3]; set => realizado[3] = value; }
            public decimal ValorRealizado05 { get => realizado[4]; set => realizado[4] = value; }
            public decimal ValorRealizado06 { get => realizado[5]; set => realizado[5] = value; }
            public decimal ValorRealizado07 { get => realizado[6]; set => realizado[6] = value; }
            public decimal ValorRealizado08 { get => realizado[7]; set => realizado[7] = value; }
            public decimal ValorRealizado09 { get => realizado[8]; set => realizado[8] = value; }
            public decimal ValorRealizado10 { get => realizado[9]; set => realizado[9] = value; }
            public decimal ValorRealizado11 { get => realizado[10]; set => realizado[10] = value; }
            public decimal ValorRealizado12 { get => realizado[11]; set => realizado[11] = value; }
            /// <summary>
            /// Values set through these setters are overwritten by the next Calcula.
            /// </summary>
            public decimal ValorDiferenca01 { get => diferenca[0]; set => diferenca[0] = value; }
            public decimal ValorDiferenca02 { get => diferenca[1]; set => diferenca[1] = value; }
            public decimal ValorDiferenca03 { get => diferenca[2]; set => diferenca[2] = value; }
            public decimal ValorDiferenca04 { get => diferenca[3]; set => diferenca[3] = value; }
            public decimal ValorDiferenca05 { get => diferenca[4]; set => diferenca[4] = value; }
            public decimal ValorDiferenca06 { get => diferenca[5]; set => diferenca[5] = value; }
            public decimal ValorDiferenca07 { get => diferenca[6]; set => diferenca[6] = value; }
            public decimal ValorDiferenca08 { get => diferenca[7]; set => diferenca[7] = value; }
            public decimal ValorDiferenca09 { get => diferenca[8]; set => diferenca[8] = value; }
            public decimal ValorDiferenca10 { get => diferenca[9]; set => diferenca[9] = value; }
            public decimal ValorDiferenca11 { get => diferenca[10]; set => diferenca[10] = value; }
            public decimal ValorDiferenca12 { get => diferenca[11]; set => diferenca[11] = value; }
            /// <summary>
            /// Holds percentage points, for example 75 for three quarters, not the fraction 0.75.
            /// </summary>
            public decimal PercentagemRealizada01 { get => percentagem[0]; set => percentagem[0] = value; }
            public decimal PercentagemRealizada02 { get => percentagem[1]; set => percentagem[1] = value; }
            public decimal PercentagemRealizada03 { get => percentagem[2]; set => percentagem[2] = value; }
            public decimal PercentagemRealizada04 { get => percentagem[3]; set => percentagem[3] = value; }
            public decimal PercentagemRealizada05 { get => percentagem[4]; set => percentagem[4] = value; }
            public decimal PercentagemRealizada06 { get => percentagem[5]; set => percentagem[5] = value; }
            public decimal PercentagemRealizada07 { get => percentagem[6]; set => percentagem[6] = value; }
            public decimal PercentagemRealizada08 { get => percentagem[7]; set => percentagem[7] = value; }
            public decimal PercentagemRealizada09 { get => percentagem[8]; set => percentagem[8] = value; }
            public decimal PercentagemRealizada10 { get => percentagem[9]; set => percentagem[9] = value; }
            public decimal PercentagemRealizada11 { get => percentagem[10]; set => percentagem[10] = value; }
            public decimal PercentagemRealizada12 { get => percentagem[11]; set => percentagem[11] = value; }
        }
    }
}
