using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The production orders as a tree: packing house, then year, then month, with the number of
    /// orders under each month.
    /// </summary>
    public class ArvoreDeOrdensDeProducaoPackingDTO
    {
        public int IdPackingHouse { get; set; }
        public string NomeDaPackingHouse { get; set; }
        public List<AnoDTO> Anos { get; set; } = new List<AnoDTO>();

        public class AnoDTO
        {
            public int Ano { get; set; }
            public List<MesDTO> Meses { get; set; } = new List<MesDTO>();
        }

        public class MesDTO
        {
            public int Mes { get; set; }
            public int NumeroDeOrdens { get; set; }
        }
    }
}
