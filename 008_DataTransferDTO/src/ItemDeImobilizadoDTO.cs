using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An item of the fixed assets with the names of its category, company, business unit and owner,
    /// and its depreciation parameters (VidaUtil in years, TaxaDeValorResidual a percentage of the
    /// acquisition value, FrequenciaDeDepreciacao MENSAL or ANUAL).
    /// </summary>
    public class ItemDeImobilizadoDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public string Descricao { get; set; }
        public string CodigoDeFrota { get; set; }
        public int? IdCategoria { get; set; }
        public string NomeDaCategoria { get; set; }
        public bool ConsomeCombustivel { get; set; }
        public int IdEmpresa { get; set; }
        public string NomeDaEmpresa { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public string NomeDaUnidadeDeNegocio { get; set; }
        public int? IdCentroDeCusto { get; set; }
        public int? IdProprietario { get; set; }
        public string NomeDoProprietario { get; set; }
        public int? IdItemPai { get; set; }
        public bool Ativo { get; set; }
        public DateTime? DataDeAquisicao { get; set; }
        public decimal ValorDeAquisicao { get; set; }
        public decimal TaxaDeValorResidual { get; set; }
        public int? VidaUtil { get; set; }
        public string FrequenciaDeDepreciacao { get; set; }
        public int? IdCentroDeCustoDepreciacao { get; set; }
        public int? IdContaDebitoDepreciacao { get; set; }
        public int? IdContaCreditoDepreciacao { get; set; }
    }
}
