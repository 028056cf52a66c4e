/*
 * Plain data holder with no logic that joins a supplier's invoice line to the fixed-asset item it
 * was charged to, and carries names and codes beside the ids.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A purchase for the fleet: an item of a supplier's invoice bought for a fleet asset.
    /// </summary>
    public class CompraFrotasDTO
    {
        /// <summary>
        /// IdNota and IdItemDaNota together identify the invoice line this purchase comes from.
        /// </summary>
        public int IdNota { get; set; }
        public int IdItemDaNota { get; set; }
        public DateTime DataDeEntrada { get; set; }
        /// <summary>
        /// The invoice number is an int, while its series is kept as text.
        /// </summary>
        public int NumeroNotaFiscal { get; set; }
        public string SerieNotaFiscal { get; set; }
        public int IdFornecedor { get; set; }
        public string NomeDoFornecedor { get; set; }
        public int IdItemDeImobilizado { get; set; }
        public string CodigoDeFrota { get; set; }
        public string DescricaoDeItemDeImobilizado { get; set; }
        public string Especialidade { get; set; }
        public decimal LeituraHorimetro { get; set; }
        /// <summary>
        /// Nullable, so a purchase line need not reference a stock item.
        /// </summary>
        public int? IdItemDeEstoque { get; set; }
        public string NomeDoItemDeEstoque { get; set; }
        public string CodigoDoProduto { get; set; }
        public decimal Quantidade { get; set; }
        /// <summary>
        /// Net value of the line as a decimal, next to the bought quantity.
        /// </summary>
        public decimal ValorLiquido { get; set; }
    }
}
