using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Answer of SalvaOrdemDeCompra: the order's id on success, the reasons otherwise.
    /// </summary>
    public class OrdemDeCompraIntegracaoResponseDTO
    {
        public bool IsSucesso { get; set; }
        public List<string> Erros { get; set; }
        public int IdOrdem { get; set; }
    }
}
