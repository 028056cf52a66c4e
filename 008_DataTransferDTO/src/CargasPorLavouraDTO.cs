using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The loads harvested from each field of a crop in an agricultural year: the number of slips,
    /// their net weight at destination (kg) and the 60 kg bags per hectare, next to the field's
    /// estimated productivity; fields with no load yet are listed with zeros.
    /// </summary>
    public class CargasPorLavouraDTO
    {
        public int IdCultura { get; set; }
        public int IdAnoAgricola { get; set; }
        public List<LavouraDTO> Lavouras { get; set; } = new List<LavouraDTO>();
        public int NumeroDeCargas { get; set; }
        public decimal Area { get; set; }
        public decimal PesoLiquido { get; set; }
        public decimal SacasPorHectare { get; set; }

        public class LavouraDTO
        {
            public int IdLavoura { get; set; }
            public string Safra { get; set; }
            public string Talhao { get; set; }
            public decimal Area { get; set; }
            public decimal ProdutividadeEstimada { get; set; }
            public int NumeroDeCargas { get; set; }
            public decimal PesoLiquido { get; set; }
            public decimal SacasPorHectare { get; set; }
        }
    }
}
