using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Filter of the MDF-e list: issue period and state registrations (applied when the flag is set).
    /// </summary>
    public class FiltroDeMDFesDTO
    {
        public BasicPeriodoDTO Periodo { get; set; }
        public List<int> IdsInscricoesEstaduais { get; set; }
        public bool IsFiltrarInscricoesEstaduais { get; set; }
    }
}
