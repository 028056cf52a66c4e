using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Filter of the sales orders list: order date period, companies and clients (each list applies when its flag is set).
    /// </summary>
    public class FiltroDePedidosDeVendaDTO
    {
        public BasicPeriodoDTO Periodo { get; set; }
        public List<int> IdsEmpresas { get; set; }
        public List<int> IdsClientes { get; set; }
        public bool IsFiltrarEmpresas { get; set; }
        public bool IsFiltrarClientes { get; set; }
    }
}
