using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// What to delete, and the reason given for it.
    /// </summary>
    public class ExclusaoDTO
    {
        public List<int> Ids { get; set; } = new List<int>();
        public JustificativaDTO Justificativa { get; set; }

        public class JustificativaDTO
        {
            public string Texto { get; set; }
        }
    }
}
