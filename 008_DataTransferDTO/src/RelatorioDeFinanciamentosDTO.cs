/*
 * Carries a financing report: the filter it was run with and one flat row per instalment. Each row
 * repeats the contract, company, supplier, currency, agricultural year, business unit and rural
 * property of its contract. Parcelas starts as an empty list, so a report with no instalments
 * holds an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The financing instalments of a filter, each with its contract, lender and payment.
    /// </summary>
    public class RelatorioDeFinanciamentosDTO
    {
        public FiltroDoRelatorioDeFinanciamentosDTO Filtro { get; set; }
        public List<ParcelaDTO> Parcelas { get; set; } = new List<ParcelaDTO>();

        /// <summary>
        /// Rows of the same contract share IdContrato and carry the same contract-level values, so
        /// grouping by IdContrato rebuilds the contracts.
        /// </summary>
        public class ParcelaDTO
        {
            public int IdContrato { get; set; }
            public string NumeroDoContrato { get; set; }
            public DateTime DataDaContratacao { get; set; }
            public string Objeto { get; set; }
            public string Garantia { get; set; }
            public string TipoDeRecurso { get; set; }
            public string NomeDaCategoria { get; set; }
            public decimal TaxaEfetivaDeJuros { get; set; }
            public decimal ValorTomado { get; set; }
            public decimal ValorTotalDoInvestimento { get; set; }
            public int IdEmpresa { get; set; }
            public string NomeDaEmpresa { get; set; }
            public int IdFornecedor { get; set; }
            public string NomeDoFornecedor { get; set; }
            /// <summary>
            /// The supplier's CNPJ and CPF are separate strings, and either may be null or empty,
            /// so a reader checks both.
            /// </summary>
            public string CnpjDoFornecedor { get; set; }
            public string CpfDoFornecedor { get; set; }
            /// <summary>
            /// The currency, the initial exchange rate and the exchange situation are nullable, and
            /// so are the foreign-currency amounts below, so a row may carry none of them.
            /// </summary>
            public int? IdMoeda { get; set; }
            public string NomeDaMoeda { get; set; }
            public decimal? TaxaDeCambioInicial { get; set; }
            public int? IdSituacaoDoCambio { get; set; }
            public int? IdAnoAgricola { get; set; }
            public string NomeDoAnoAgricola { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public string NomeDaUnidadeDeNegocio { get; set; }
            public int? IdImovelRural { get; set; }
            public string NomeDoImovel { get; set; }
            public string MatriculaDoImovel { get; set; }
            public int? IdContaCredito { get; set; }
            public string NumeroParcela { get; set; }
            public DateTime DataVencimento { get; set; }
            public decimal ValorPrincipal { get; set; }
            public decimal ValorDosJuros { get; set; }
            public decimal ValorOutrosAcrescimosEDescontos { get; set; }
            public decimal? ValorPrincipalEmMoedaEstrangeira { get; set; }
            public decimal? ValorDosJurosEmMoedaEstrangeira { get; set; }
            /// <summary>
            /// The payable id and DataPagamento are nullable, so a row can stand for an instalment
            /// with no payable or no payment; ValorPago is a plain decimal and is zero unless set.
            /// </summary>
            public int? IdContaAPagar { get; set; }
            public decimal ValorTotalDaContaAPagar { get; set; }
            public decimal ValorPago { get; set; }
            public DateTime? DataPagamento { get; set; }
        }
    }
}
