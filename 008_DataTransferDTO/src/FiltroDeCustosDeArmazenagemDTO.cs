using System.Collections.Generic;
using Infra.Type;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Which calculated storage costs to list: an optional stock item, the storage locations (none
    /// means every location) and the fortnights from QuinzenaInicial to QuinzenaFinal, both
    /// included; a missing fortnight leaves that end open.
    /// </summary>
    public class FiltroDeCustosDeArmazenagemDTO
    {
        public int? IdItemDeEstoque { get; set; }
        public List<int> IdsLocaisDeArmazenagem { get; set; } = new List<int>();
        public Quinzena QuinzenaInicial { get; set; }
        public Quinzena QuinzenaFinal { get; set; }
    }
}
