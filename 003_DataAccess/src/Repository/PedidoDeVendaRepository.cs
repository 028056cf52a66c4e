using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// Sales orders, read by the invoices that bill them.
    /// </summary>
    public class PedidoDeVendaRepository : RepositoryBase, IPedidoDeVendaRepository
    {
        public IQueryable<PedidoDeVendaBO> QueryPedidos
        {
            get
            {
                return from pedido in Db.GetTable<PedidoDeVendaEntity>()
                       select new PedidoDeVendaBO
                       {
                           Id = pedido.Id,
                           TimeStamp = pedido.TimeStamp,
                           IdEmpresa = pedido.IdEmpresa,
                           Numero = pedido.Numero,
                           ValorTotal = pedido.ValorTotal
                       };
            }
        }

        /// <summary>
        /// Returns null when no order has this id.
        /// </summary>
        public PedidoDeVendaBO ConsultaPedido(int idPedido)
        {
            return QueryPedidos.FirstOrDefault(p => p.Id == idPedido);
        }
    }
}
