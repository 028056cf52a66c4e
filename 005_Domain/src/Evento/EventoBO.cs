using System;

namespace Domain.Evento
{
    /// <summary>
    /// A change of a stock card found by its recalculation (FichaDeEstoqueBO.Recalcula): the
    /// balance or the average cost of the item at the location (and lot) is no longer what it was
    /// before. The callers hand the events to EventosService only after the commit.
    /// </summary>
    public class EventoBO : BasicBO
    {
        public const string AlteracaoDeCustoMedio = "ALTERAÇÃO DE CUSTO MÉDIO";
        public const string AlteracaoDeSaldo = "ALTERAÇÃO DE SALDO";

        /// <summary>
        /// AlteracaoDeCustoMedio when the final average cost changed (whether or not the balance
        /// did too), otherwise AlteracaoDeSaldo.
        /// </summary>
        public string Tipo { get; set; }

        public DateTime DataEHora { get; set; }

        public int IdLocalDeArmazenagem { get; set; }

        public int IdItemDeEstoque { get; set; }

        public int? IdLote { get; set; }

        /// <summary>
        /// Earliest reference date whose movement changed: from it on, balances and costs differ.
        /// </summary>
        public DateTime DataReferencia { get; set; }

        public decimal QuantidadeAnterior { get; set; }

        public decimal Quantidade { get; set; }

        public decimal ValorAnterior { get; set; }

        public decimal Valor { get; set; }

        public decimal CustoMedioAnterior { get; set; }

        public decimal CustoMedio { get; set; }
    }
}
