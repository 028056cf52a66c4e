using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The items of the fixed assets by company and business unit, with the acquisition value, the
    /// accumulated depreciation and the net book value of each, of each unit and of all.
    /// </summary>
    public class ImobilizadoPorUnidadeDeNegocioDTO
    {
        public class ItemDTO
        {
            public int Id { get; set; }
            public string Descricao { get; set; }
            public string CodigoDeFrota { get; set; }
            public DateTime? DataDeAquisicao { get; set; }
            public decimal ValorDeAquisicao { get; set; }
            public decimal DepreciacaoAcumulada { get; set; }
            public decimal ValorContabil { get; set; }
        }

        public class UnidadeDTO
        {
            public int IdEmpresa { get; set; }
            public string NomeDaEmpresa { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public string NomeDaUnidadeDeNegocio { get; set; }
            public List<ItemDTO> Itens { get; set; } = new List<ItemDTO>();
            public decimal ValorDeAquisicao { get; set; }
            public decimal DepreciacaoAcumulada { get; set; }
            public decimal ValorContabil { get; set; }
        }

        public List<UnidadeDTO> Unidades { get; set; } = new List<UnidadeDTO>();
        public decimal ValorDeAquisicao { get; set; }
        public decimal DepreciacaoAcumulada { get; set; }
        public decimal ValorContabil { get; set; }
    }
}
