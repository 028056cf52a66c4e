/*
 * Groups three row shapes used to list purchase orders, their items and the deliveries of an item.
 * The outer class holds no data of its own, so callers create the nested types directly.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Purchase orders and their items as the lists show them.
    /// </summary>
    public class OrdensDeComprasDTO
    {
        public class Ordem
        {
            public int Id { get; set; }
            public int IdEmpresa { get; set; }
            public DateTime Data { get; set; }
            public string TipoDeOrdem { get; set; }
            public int IdFornecedor { get; set; }
            public string NomeDoFornecedor { get; set; }
            public int Situacao { get; set; }
            public decimal ValorLiquido { get; set; }
        }

        /// <summary>
        /// Repeats the order's date and supplier on each item row, so an item row can be shown or
        /// filtered on its own.
        /// </summary>
        public class Item
        {
            public int IdOrdem { get; set; }
            public int IdItemDeOrdemDeCompra { get; set; }
            public DateTime DataDaOrdem { get; set; }
            public int IdFornecedor { get; set; }
            public int? IdItem { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorUnitario { get; set; }
            public decimal QuantidadeEntregue { get; set; }
            /// <summary>
            /// Set by whoever builds the row; nothing here derives it from Quantidade and
            /// QuantidadeEntregue, so the three values can disagree if they are filled separately.
            /// </summary>
            public decimal SaldoAReceber { get; set; }
        }

        /// <summary>
        /// A delivery of an order item: the supplier invoice item that brought it.
        /// </summary>
        public class Entrega
        {
            public int IdNota { get; set; }
            public int NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public DateTime DataDeEntrada { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorLiquido { get; set; }
        }
    }
}
