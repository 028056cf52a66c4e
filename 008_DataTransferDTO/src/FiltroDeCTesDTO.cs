using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Filter of the CT-e lists: issue period and state registrations (applied when the flag is set).
    /// </summary>
    public class FiltroDeCTesDTO
    {
        public BasicPeriodoDTO Periodo { get; set; }
        public List<int> IdsInscricoesEstaduais { get; set; }
        public bool IsFiltrarInscricoesEstaduais { get; set; }
    }
}
