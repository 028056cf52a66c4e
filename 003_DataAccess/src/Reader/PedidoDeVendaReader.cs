using System.Linq;

namespace DataAccess.Reader
{
    /// <summary>One sales order, with what its notes have invoiced.</summary>
    public class PedidoDeVendaReader : BasicReader
    {
        /// <summary>Null for an unknown order.</summary>
        public PedidosDeVendaReader.Pedido ConsultaPedido(int idPedido)
        {
            return new PedidosDeVendaReader().QueryPedidos.Where(p => p.Id == idPedido).FirstOrDefault();
        }

        /// <summary>The company's order of that number; null when there is none.</summary>
        public PedidosDeVendaReader.Pedido ConsultaPedido(int idEmpresa, string numeroDoPedido)
        {
            var numero = numeroDoPedido?.Trim();
            return new PedidosDeVendaReader().QueryPedidos.Where(p => p.IdEmpresa == idEmpresa && p.Numero == numero).FirstOrDefault();
        }
    }
}
