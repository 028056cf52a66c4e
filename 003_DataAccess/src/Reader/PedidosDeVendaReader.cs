/*
 * Lists sales orders with the amount invoiced against each. A shared query left-joins each order
 * to its client and computes the invoiced total with a subquery over outgoing notes; the
 * single-order reader uses this query too. The list method turns the filter into query conditions,
 * treating null id lists as empty and a null period as unrestricted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>The sales orders, with what their notes (IdPedido) have invoiced.</summary>
    public class PedidosDeVendaReader : BasicReader
    {
        public class Pedido
        {
            public int Id { get; set; }
            public int IdEmpresa { get; set; }
            public string Numero { get; set; }
            public int? IdCliente { get; set; }
            public string Cliente { get; set; }
            public DateTime? DataDoPedido { get; set; }
            public decimal ValorTotal { get; set; }
            public decimal ValorFaturado { get; set; }
            /// <summary>
            /// Computed in memory and not stored; it turns negative when the notes exceed the
            /// total.
            /// </summary>
            public decimal SaldoAFaturar => ValorTotal - ValorFaturado;
        }

        internal IQueryable<Pedido> QueryPedidos
        {
            get
            {
                // The left join keeps orders without a client, leaving Cliente null. ValorFaturado
                // sums only the order's notes that are not cancelled, a null situation counting as
                // valid, and an order without notes gets 0.
                return from pedido in Db.GetTable<PedidoDeVendaEntity>()
                       join cliente in Db.GetTable<ClienteFornecedorEntity>() on pedido.IdCliente equals (int?)cliente.Id into clientes
                       from cliente in clientes.DefaultIfEmpty()
                       select new Pedido
                       {
                           Id = pedido.Id,
                           IdEmpresa = pedido.IdEmpresa,
                           Numero = pedido.Numero,
                           IdCliente = pedido.IdCliente,
                           Cliente = cliente.Nome,
                           DataDoPedido = pedido.DataDoPedido,
                           ValorTotal = pedido.ValorTotal,
                           ValorFaturado = Db.GetTable<NotaFiscalDeSaidaEntity>().Where(n => n.IdPedido == pedido.Id && (n.SituacaoNFe == null || n.SituacaoNFe != "Cancelada")).Sum(n => (decimal?)n.ValorLiquido) ?? 0
                       };
            }
        }

        public List<Pedido> ListaPedidosDeVenda(FiltroDePedidosDeVendaDTO filtro)
        {
            // Null id lists become empty, so with the flag on and no ids, no order passes.
            var idsEmpresas = filtro.IdsEmpresas ?? new List<int>();
            var idsClientes = filtro.IdsClientes ?? new List<int>();
            // Without a period, both date bounds are switched off.
            var periodo = filtro.Periodo ?? new BasicPeriodoDTO { ConsiderarDataInicial = false, ConsiderarDataFinal = false };
            var considerarInicio = periodo.ConsiderarDataInicial;
            var considerarFim = periodo.ConsiderarDataFinal;
            var inicio = periodo.DataInicial.Date;
            // The exclusive end at the next midnight covers the whole final day. A final date of
            // 10 March 14:00 gives 11 March 00:00, so orders at any time on 10 March pass.
            var fim = periodo.DataFinal.Date.AddDays(1);
            // Each condition is skipped when its flag is off. When the flag is on, orders with no
            // client fail the client filter and orders with no date fail the date bounds.
            return QueryPedidos.Where(p => (!filtro.IsFiltrarEmpresas || idsEmpresas.Contains(p.IdEmpresa))
                                         && (!filtro.IsFiltrarClientes || (p.IdCliente != null && idsClientes.Contains(p.IdCliente.Value)))
                                         && (!considerarInicio || p.DataDoPedido >= inicio)
                                         && (!considerarFim || p.DataDoPedido < fim))
                .OrderBy(p => p.DataDoPedido).ThenBy(p => p.Id).ToList();
        }
    }
}
