using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The outcome of a reclassification of agricultural year: nothing is saved (IsGravado false)
    /// while any affected entry is blocked, and the blocked entries say why.
    /// </summary>
    public class ResultadoDaReclassificacaoDeAnoAgricolaDTO
    {
        public bool IsGravado { get; set; }
        public int QuantidadeReclassificada { get; set; }
        public int QuantidadeJaNoAnoDeDestino { get; set; }
        public List<Item> Bloqueados { get; set; } = new List<Item>();

        /// <summary>
        /// One affected entry: selected by the user or brought in by its document.
        /// </summary>
        public class Item
        {
            public int IdLancamento { get; set; }
            public DateTime DataReferencia { get; set; }
            public string Historico { get; set; }
            public string Origem { get; set; }
            public string Documento { get; set; }
            public string AnoAgricolaAtual { get; set; }
            public decimal Valor { get; set; }
            public bool IsSelecionado { get; set; }
            public string MotivoDoBloqueio { get; set; }
        }
    }
}
