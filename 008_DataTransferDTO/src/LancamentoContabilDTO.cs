/*
 * Holds an accounting entry and its partidas, with Origem and IdOrigem pointing at the record that
 * produced it. Creditos is computed on each read by filtering Partidas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An accounting entry with its partidas (debits and credits).
    /// </summary>
    public class LancamentoContabilDTO
    {
        public int Id { get; set; }
        public int IdEmpresa { get; set; }
        public int IdAnoAgricola { get; set; }
        public DateTime? DataReferencia { get; set; }
        public string Historico { get; set; }
        public string NumeroDocumento { get; set; }
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        /// <summary>
        /// Nullable and not derived from the partidas here.
        /// </summary>
        public decimal? Valor { get; set; }
        public List<Partida> Partidas { get; set; } = new List<Partida>();

        /// <summary>
        /// Builds a new list on every read: a partida counts as a credit when ValorCredito has a
        /// value, even zero, so adding to this list does not change Partidas. A partida with both
        /// values set appears here too.
        /// </summary>
        public List<Partida> Creditos => Partidas.Where(p => p.ValorCredito.HasValue).ToList();

        public class Partida
        {
            public int Id { get; set; }
            public int IdContaContabil { get; set; }
            public int? IdCentroDeCustos { get; set; }
            public int? IdUnidadeDeNegocios { get; set; }
            public int? IdClienteFornecedor { get; set; }
            public int? IdImovelRural { get; set; }
            public string TipoDeVinculo { get; set; }
            public int? IdVinculo { get; set; }
            public string Historico { get; set; }
            public decimal? Quantidade { get; set; }
            /// <summary>
            /// Debit and credit are separate nullable values; which one is set is what Creditos
            /// reads.
            /// </summary>
            public decimal? ValorDebito { get; set; }
            public decimal? ValorCredito { get; set; }
        }
    }
}
