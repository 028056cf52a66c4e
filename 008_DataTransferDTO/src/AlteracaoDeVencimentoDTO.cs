using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A requested change of the due date of a payable or receivable, kept as the data of an
    /// approval until it is granted. The names are those the client writes.
    /// </summary>
    public class AlteracaoDeVencimentoDTO
    {
        public DateTime DataVencimentOriginal { get; set; }
        public DateTime DataVencimentoProposta { get; set; }
    }
}
