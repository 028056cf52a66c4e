using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The maintenances summed up per item: how many and their net value, and the total.
    /// </summary>
    public class SinteseDasManutencoesDoAtivoFixoDTO
    {
        public class ItemDaSinteseDTO
        {
            public int IdItemDeImobilizado { get; set; }
            public string Descricao { get; set; }
            public string CodigoDeFrota { get; set; }
            public string Categoria { get; set; }
            public int NumeroDeManutencoes { get; set; }
            public decimal ValorTotal { get; set; }
        }

        public List<ItemDaSinteseDTO> Itens { get; set; } = new List<ItemDaSinteseDTO>();
        public decimal ValorTotal { get; set; }
    }
}
