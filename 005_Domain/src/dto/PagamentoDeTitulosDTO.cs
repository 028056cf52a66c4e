using System;
using System.Collections.Generic;

namespace Domain.dto
{
    /// <summary>
    /// A payment of payables waiting for approval because it carries surcharges (the data of the
    /// approval): the date, the bank account and, per payable, the principal paid with its
    /// interest, fine, other surcharges and discounts.
    /// </summary>
    public class PagamentoDeTitulosDTO
    {
        public DateTime DataDoPagamento { get; set; }
        public int? IdContaCorrente { get; set; }
        public List<Titulo> Titulos { get; set; }

        public class Titulo
        {
            public int IdContaAPagar { get; set; }
            public decimal ValorPrincipal { get; set; }
            public decimal ValorDosJuros { get; set; }
            public decimal ValorDaMulta { get; set; }
            public decimal ValorDeOutrosAcrescimos { get; set; }
            public decimal ValorDosDescontos { get; set; }
        }
    }
}
