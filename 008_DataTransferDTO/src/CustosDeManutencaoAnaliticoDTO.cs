using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The maintenance costs per item and agricultural year: how many maintenances and their net value,
    /// and the total.
    /// </summary>
    public class CustosDeManutencaoAnaliticoDTO
    {
        public class ItemDTO
        {
            public int IdItemDeImobilizado { get; set; }
            public string Descricao { get; set; }
            public string CodigoDeFrota { get; set; }
            public string Categoria { get; set; }
            public int IdAnoAgricola { get; set; }
            public string AnoDeCompetencia { get; set; }
            public int NumeroDeManutencoes { get; set; }
            public decimal ValorTotal { get; set; }
        }

        public List<ItemDTO> Itens { get; set; } = new List<ItemDTO>();
        public decimal ValorTotal { get; set; }
    }
}
