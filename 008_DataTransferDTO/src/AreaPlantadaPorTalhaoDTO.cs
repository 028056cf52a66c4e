using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The plots of a farm in an agricultural year with the area planted on each in one season:
    /// the sum of the areas of the season's fields (lavouras) on the plot, and what is left of
    /// the plot's useful area.
    /// </summary>
    public class AreaPlantadaPorTalhaoDTO
    {
        public int IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public int IdFazenda { get; set; }
        public List<TalhaoDTO> Talhoes { get; set; }

        public class TalhaoDTO
        {
            public int Id { get; set; }
            public string Codigo { get; set; }
            public string Nome { get; set; }
            public decimal AreaUtil { get; set; }
            public decimal AreaPlantada { get; set; }

            public decimal AreaLivre
            {
                get { return AreaUtil - AreaPlantada; }
            }
        }
    }
}
