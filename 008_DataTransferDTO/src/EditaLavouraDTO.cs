/*
 * Wraps the one planted field being edited in a flat record of settable properties with no logic,
 * so any rule on their values lies with the code that fills or reads them.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The planted field edited on the field screen.
    /// </summary>
    public class EditaLavouraDTO
    {
        /// <summary>
        /// Null until something assigns it, since the wrapper creates no record of its own.
        /// </summary>
        public LavouraDTO Lavoura { get; set; }

        /// <summary>
        /// The fields the user edits; IdLavoura 0 stands for a new field and IdVariedade 0 for
        /// no variety.
        /// </summary>
        public class LavouraDTO
        {
            public int IdLavoura { get; set; }

            public int IdAnoAgricola { get; set; }

            public string Safra { get; set; }

            public int IdEmpresa { get; set; }

            public int IdFazenda { get; set; }

            public int IdTalhao { get; set; }

            public int IdCultura { get; set; }

            public int IdVariedade { get; set; }

            public decimal Area { get; set; }

            public int Ordem { get; set; }

            public string TipoDeCultura { get; set; }

            public int Populacao { get; set; }

            public int Pms { get; set; }

            /// <summary>
            /// Nullable, unlike Populacao and Pms, so a missing germination value stays distinct
            /// from zero.
            /// </summary>
            public int? Germinacao { get; set; }

            public decimal Sementes { get; set; }

            public decimal SementesTotal { get; set; }

            public decimal Produtividade { get; set; }

            public decimal PercentagemColhida { get; set; }

            public bool Situacao { get; set; }

            /// <summary>
            /// Each planting date is nullable and set independently of the other.
            /// </summary>
            public DateTime? DataDePlantioInicial { get; set; }

            public DateTime? DataDePlantioFinal { get; set; }

            /// <summary>
            /// Stored as given, not computed from the two planting dates.
            /// </summary>
            public DateTime? DataMedia { get; set; }
        }
    }
}
