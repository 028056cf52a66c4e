using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The approvals a filter selects, newest request first.
    /// </summary>
    public class AprovacoesDTO
    {
        public List<AprovacaoDTO> Aprovacoes { get; set; }
    }
}
