using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The orders whose invoiced sales are listed.
    /// </summary>
    public class FiltroDeVendasPorPedidoDTO
    {
        public List<int> IdsPedidos { get; set; }
    }
}
