using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A batch of the SEFAZ document distribution read by the client for one recipient, and the
    /// highest NSU SEFAZ has for it.
    /// </summary>
    public class ResumosNFeDTO
    {
        public List<ResumoNFeDTO> Resumos { get; set; } = new List<ResumoNFeDTO>();
        public long MaxNSU { get; set; }
    }
}
