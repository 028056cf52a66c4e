using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A fatura as proposed to the user before it is saved: company, client, agricultural year
    /// and kind, the documents it bills (items), the discounts, its instalments and totals.
    /// </summary>
    public class FaturaDTO
    {
        public string TipoDeFatura { get; set; }
        public int IdEmpresa { get; set; }
        public string NomeDaEmpresa { get; set; }
        public int IdCliente { get; set; }
        public string NomeDoCliente { get; set; }
        public int? IdAnoAgricola { get; set; }
        public string NomeDoAnoAgricola { get; set; }
        public DateTime DataDeEmissao { get; set; }

        public decimal QuantidadeTotal { get; set; }
        public decimal ValorLiquidoDosItens { get; set; }
        public decimal BaseDeCalculoDosDescontos { get; set; }
        public decimal ValorTotalBruto { get; set; }
        public decimal ValorTotalLiquido { get; set; }

        public BindingList<Item> Itens { get; set; } = new BindingList<Item>();
        public BindingList<Desconto> Descontos { get; set; } = new BindingList<Desconto>();
        public BindingList<Duplicata> Duplicatas { get; set; } = new BindingList<Duplicata>();

        public void AdicionaItens(IEnumerable<Item> itens)
        {
            foreach (var item in itens)
                Itens.Add(item);
        }

        /// <summary>
        /// A document billed: its origin (type and id), the contract it is billed under, the
        /// quantity, unit price and values, and the base the retentions are computed on.
        /// </summary>
        public class Item
        {
            public string TipoDeOrigem { get; set; }
            public int IdOrigem { get; set; }
            public int? IdContrato { get; set; }
            public string Especificacao { get; set; }
            public string UnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public decimal PrecoUnitario { get; set; }
            public decimal ValorBruto { get; set; }
            public decimal ValorLiquido { get; set; }
            public decimal ValorDaBaseDeCalculoDasRetencoes { get; set; }
        }

        /// <summary>
        /// A discount or retention on the fatura.
        /// </summary>
        public class Desconto
        {
        }

        public class Duplicata
        {
            public string NumeroParcela { get; set; }
            public DateTime DataVencimento { get; set; }
            public string DataVencimentoFormatada { get; set; }
            public decimal Valor { get; set; }
        }
    }
}
