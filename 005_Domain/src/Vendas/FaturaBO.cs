using System;
using System.Collections.Generic;

namespace Domain.Vendas
{
    /// <summary>
    /// A fatura: the invoice that bills a client for one or more documents (outgoing notes,
    /// service notes), each an item with its origin, the grain sale contract it is billed under
    /// and the quantity billed.
    /// </summary>
    public class FaturaBO : BasicBO
    {
        public int IdEmpresa { get; set; }

        public int IdCliente { get; set; }

        public int IdAnoAgricola { get; set; }

        public string TipoDeFatura { get; set; }

        public DateTime DataDeEmissao { get; set; }

        public decimal ValorTotalBruto { get; set; }

        public decimal ValorTotalDosDescontos { get; set; }

        public decimal ValorTotalLiquido { get; set; }

        public List<Item> Itens { get; } = new List<Item>();

        public class Item : BasicBO
        {
            public int IdFatura { get; set; }

            public string TipoDeOrigem { get; set; }

            public int IdOrigem { get; set; }

            public int? IdContrato { get; set; }

            public decimal Quantidade { get; set; }
        }
    }
}
