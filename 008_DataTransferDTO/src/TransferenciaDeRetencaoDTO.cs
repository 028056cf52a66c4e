using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A transfer of the product retained for reception costs: the storage costs whose retention
    /// is transferred and the location the product leaves; it enters the location of each cost.
    /// </summary>
    public class TransferenciaDeRetencaoDTO
    {
        public List<int> IdsCustos { get; set; } = new List<int>();
        public AjusteDeEstoqueDTO.LocalDTO LocalDeOrigem { get; set; }
    }
}
