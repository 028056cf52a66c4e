using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Selects product gradings by date range (inclusive, by day), item, producer and weighing;
    /// a null field does not filter.
    /// </summary>
    public class FiltroDeClassificacoesDeProdutosDTO
    {
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
        public int? IdItemDeEstoque { get; set; }
        public int? IdClienteFornecedor { get; set; }
        public int? IdPesagem { get; set; }
    }
}
