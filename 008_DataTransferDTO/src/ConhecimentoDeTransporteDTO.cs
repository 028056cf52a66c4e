namespace DataTransfer.DTO
{
    /// <summary>
    /// A bill of lading (CT-e) of a purchase, with the document it carried and the accounting
    /// classification of its freight.
    /// </summary>
    public class ConhecimentoDeTransporteDTO
    {
        public int Id { get; set; }
        public int IdEmpresa { get; set; }
        public int? IdAnoAgricola { get; set; }
        public int IdTransportador { get; set; }
        public string Numero { get; set; }
        public System.DateTime DataDeEmissao { get; set; }
        public decimal Valor { get; set; }
        public int? IdItemDeOrdemDeCompra { get; set; }
        public decimal Quantidade { get; set; }
        public string Origem { get; set; }
        public int? IdOrigem { get; set; }
        public ClassificacaoContabilDTO ClassificacaoContabil { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
