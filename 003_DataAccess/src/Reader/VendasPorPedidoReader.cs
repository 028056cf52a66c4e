/*
 * Given a filter of order ids, reads the outgoing invoices tied to those orders and skips any
 * whose NF-e status is Cancelada. It returns one Venda row per invoice, ordered by order and then
 * by exit date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>The notes that invoiced the given orders.</summary>
    public class VendasPorPedidoReader : BasicReader
    {
        /// <summary>
        /// Flat result row; an order invoiced by two notes gives two rows.
        /// </summary>
        public class Venda
        {
            public int IdPedido { get; set; }
            public int IdNota { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public DateTime DataDeSaida { get; set; }
            public decimal ValorLiquido { get; set; }
        }

        public List<Venda> ListaVendasPorPedido(FiltroDeVendasPorPedidoDTO filtro)
        {
            // A filter with no id list matches no invoice and yields an empty list rather than
            // failing.
            var ids = filtro.IdsPedidos ?? new List<int>();
            return Db.GetTable<NotaFiscalDeSaidaEntity>()
                .Where(n => n.IdPedido != null && ids.Contains(n.IdPedido.Value) && (n.SituacaoNFe == null || n.SituacaoNFe != "Cancelada"))
                .OrderBy(n => n.IdPedido).ThenBy(n => n.DataDeSaida)
                .Select(n => new Venda { IdPedido = n.IdPedido.Value, IdNota = n.Id, NumeroNotaFiscal = n.NumeroNotaFiscal, SerieNotaFiscal = n.SerieNotaFiscal, DataDeSaida = n.DataDeSaida, ValorLiquido = n.ValorLiquido })
                .ToList();
        }
    }
}
