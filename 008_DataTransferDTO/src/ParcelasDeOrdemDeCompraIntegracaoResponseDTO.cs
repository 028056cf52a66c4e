/*
 * Reports whether the instalment request succeeded, together with any error messages.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class ParcelasDeOrdemDeCompraIntegracaoResponseDTO
    {
        public bool IsSucesso { get; set; }
        public List<string> Erros { get; set; }
    }
}
