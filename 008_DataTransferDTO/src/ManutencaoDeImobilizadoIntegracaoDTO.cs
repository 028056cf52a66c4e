/*
 * Flattens a fixed-asset maintenance for integrators, with names in place of most keys. DataAsDate
 * is marked IgnoreDataMember, so serializers that honour that attribute leave it out.
 */
using System;
using System.Runtime.Serialization;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A maintenance of a fixed asset for integrators (ManutencaoDeImobilizadoIntegracaoReader).
    /// Only Data (yyyyMMdd) travels; DataAsDate is the date it is written from.
    /// </summary>
    public class ManutencaoDeImobilizadoIntegracaoDTO
    {
        /// <summary>
        /// On the receiving side this stays default(DateTime), since it is not serialized.
        /// </summary>
        [IgnoreDataMember]
        public DateTime DataAsDate { get; set; }
        public string Data { get; set; }
        public int IdItemDeImobilizado { get; set; }
        public string DescricaoDoBem { get; set; }
        public string CodigoDeFrota { get; set; }
        public string CategoriaDoBem { get; set; }
        public decimal? LeituraHorimetroOdometro { get; set; }
        /// <summary>
        /// A string, unlike the IdAnoAgricola key of ManutencaoDeAtivoFixoDTO.
        /// </summary>
        public string AnoDeCompetencia { get; set; }
        public string UnidadeDeNegocio { get; set; }
        public string Fazenda { get; set; }
        public string TipoDeManutencao { get; set; }
        public string Discriminacao { get; set; }
        public decimal? Quantidade { get; set; }
        public string UnidadeDeMedida { get; set; }
        public decimal? ValorLiquido { get; set; }
        /// <summary>
        /// Unlike ValorLiquido and Quantidade this is not nullable, so it reads 0 when not set;
        /// nothing here divides ValorLiquido by Quantidade.
        /// </summary>
        public decimal ValorUnitario { get; set; }
        public string Especialidade { get; set; }
        public string Documento { get; set; }
        public string NumeroOS { get; set; }
        public string NumeroDoDocumento { get; set; }
        public string NomeDoFornecedor { get; set; }
        public int? IdItemDeEstoque { get; set; }
    }
}
