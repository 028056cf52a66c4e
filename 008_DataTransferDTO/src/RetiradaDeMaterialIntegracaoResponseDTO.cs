/*
 * Reports whether a withdrawal succeeded, with a list of movement ids and any error messages.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class RetiradaDeMaterialIntegracaoResponseDTO
    {
        public bool IsSucesso { get; set; }
        public List<int> IdsMovimentos { get; set; }
        public List<string> Erros { get; set; }
    }
}
