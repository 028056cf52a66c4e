using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A purchase freight (bill of lading) as the freight lists show it.
    /// </summary>
    public class FreteDeCompraDTO
    {
        public int Id { get; set; }
        public int IdEmpresa { get; set; }
        public int IdTransportador { get; set; }
        public string NomeDoTransportador { get; set; }
        public string Numero { get; set; }
        public DateTime DataDeEmissao { get; set; }
        public decimal Valor { get; set; }
        public string Origem { get; set; }
        public int? IdOrigem { get; set; }
        public int? IdItemDeOrdemDeCompra { get; set; }
        public DateTime? DataDeLiquidacao { get; set; }
    }
}
