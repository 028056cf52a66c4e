using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The documents linked to one record (Origem and IdOrigem), without their content.
    /// </summary>
    public class DocumentosVinculadosDTO
    {
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public List<ArquivoDTO> Documentos { get; set; }
    }
}
