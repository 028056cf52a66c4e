using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A fuel fill-up: the fuel (stock item) taken from a storage place into a fixed-asset item
    /// (vehicle or machine), and the account and cost centre its cost is debited to. CustoMedio and
    /// ValorTotal are the stock card's valuation of the write-off, filled by the save.
    /// </summary>
    public class AbastecimentoDeCombustivelDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public DateTime DataReferencia { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public int IdItemDeImobilizado { get; set; }
        public decimal Quantidade { get; set; }
        public int IdContaDebito { get; set; }
        public int? IdCentroDeCusto { get; set; }
        public decimal CustoMedio { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
