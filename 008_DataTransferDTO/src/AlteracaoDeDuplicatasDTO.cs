using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A requested change of the installments of an invoice (NF de venda or fatura), kept as the
    /// data of an approval until it is granted.
    /// </summary>
    public class AlteracaoDeDuplicatasDTO
    {
        public List<DuplicataDTO> DuplicatasPropostas { get; set; }

        /// <summary>
        /// The document whose instalments change (the note or the fatura); 0 for one not saved yet.
        /// </summary>
        public int IdOrigem { get; set; }

        /// <summary>
        /// A proposed installment; Id is the receivable it replaces, 0 for a new one.
        /// </summary>
        public class DuplicataDTO
        {
            public int Id { get; set; }
            public int NumeroParcela { get; set; }
            public DateTime DataVencimento { get; set; }
            public decimal Valor { get; set; }
            public decimal ValorDasRetencoes { get; set; }
        }
    }
}
