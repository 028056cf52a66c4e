using System;

namespace Domain.Vendas
{
    /// <summary>
    /// An item of the billing queue: what a document of another area (Origem, IdOrigem) charges a
    /// customer, the accounts it is posted to (IdContaDebito, IdContaCredito) and, once billed, the
    /// invoice or receipt item (IdItemDeNotaFiscal, IdItemDeRecibo). Situacao is one of
    /// Constants.SituacoesDeFaturaveis.
    /// </summary>
    public class FaturavelBO : BasicBO
    {
        public DateTime Data { get; set; }
        public int IdEmpresa { get; set; }
        public int IdCliente { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public int? IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        public int IdContaDebito { get; set; }
        public int IdContaCredito { get; set; }
        public string Situacao { get; set; }
        public int? IdItemDeNotaFiscal { get; set; }
        public int? IdItemDeRecibo { get; set; }
    }
}
