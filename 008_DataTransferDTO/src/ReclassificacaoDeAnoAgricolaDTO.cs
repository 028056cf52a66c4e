using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A request to move accounting entries, and the documents they belong to, to another
    /// agricultural year.
    /// </summary>
    public class ReclassificacaoDeAnoAgricolaDTO
    {
        public List<int> IdsLancamentos { get; set; } = new List<int>();
        public int IdAnoAgricolaDestino { get; set; }
    }
}
