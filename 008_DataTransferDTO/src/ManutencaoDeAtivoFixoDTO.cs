/*
 * Carries one maintenance of a fixed-asset item, with the display names looked up beside each key,
 * such as DescricaoDoItem, Categoria and AnoFormatado.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A maintenance of a fixed-asset item entered by hand, with the names of its item, category, year,
    /// farm, unit of measure and supplier.
    /// </summary>
    public class ManutencaoDeAtivoFixoDTO
    {
        public int Id { get; set; }
        public int IdItemDeImobilizado { get; set; }
        public string DescricaoDoItem { get; set; }
        public string CodigoDeFrota { get; set; }
        public string Categoria { get; set; }
        public DateTime Data { get; set; }
        public int IdAnoAgricola { get; set; }
        public string AnoFormatado { get; set; }
        /// <summary>
        /// The farm is optional, as are the stock item, quantity and unit below.
        /// </summary>
        public int? IdFazenda { get; set; }
        public string Fazenda { get; set; }
        public string TipoDeManutencao { get; set; }
        public string Especificacoes { get; set; }
        public string Especialidade { get; set; }
        /// <summary>
        /// Nullable: a maintenance may carry no meter reading.
        /// </summary>
        public decimal? LeituraHorimetro { get; set; }
        public int? IdItemDeEstoque { get; set; }
        public decimal? Quantidade { get; set; }
        public int? IdUnidadeDeMedida { get; set; }
        public string UnidadeDeMedida { get; set; }
        /// <summary>
        /// Net value only; no unit price is kept here, unlike ManutencaoDeImobilizadoIntegracaoDTO,
        /// which adds ValorUnitario.
        /// </summary>
        public decimal? ValorLiquido { get; set; }
        public int? IdFornecedor { get; set; }
        public string NomeDoFornecedor { get; set; }
        public string Documento { get; set; }
        public string NumeroDoDocumento { get; set; }
        public string NumeroOS { get; set; }
    }
}
