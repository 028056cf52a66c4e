/*
 * Contract to look up one sales order by its id.
 */
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface IPedidoDeVendaRepository
    {
        PedidoDeVendaBO ConsultaPedido(int idPedido);
    }
}
