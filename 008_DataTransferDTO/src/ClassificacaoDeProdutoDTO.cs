using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A quality classification (grading) of a product, optionally tied to a weighing
    /// (whose ticket number is listed with it): the percentages observed and the producer.
    /// </summary>
    public class ClassificacaoDeProdutoDTO
    {
        public int Id { get; set; }
        public int? IdPesagem { get; set; }
        public DateTime Data { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string NomeDoItemDeEstoque { get; set; }
        public int? IdClienteFornecedor { get; set; }
        public string NomeDoClienteFornecedor { get; set; }
        public int? NumeroDoTicket { get; set; }
        public decimal PercentagemDeUmidade { get; set; }
        public decimal PercentagemDeImpurezas { get; set; }
        public decimal PercentagemDeAvariados { get; set; }
        public decimal PercentagemDeQuebrados { get; set; }
        public string Observacoes { get; set; }
    }
}
