/*
 * Declares two LINQ to SQL mappings: a financing contract and its instalments, linked by the
 * instalment's IdContrato. Unlike the other entities here, every property is an auto-property, so
 * setting a value raises no NotifyPropertyChanged call. Amounts are decimal, and the
 * foreign-currency amounts and the initial exchange rate are nullable.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A financing contract: the lender (IdFornecedor), its terms and what it finances.
    /// </summary>
    [Table(Name = "ContratoDeFinanciamento")]
    public class ContratoDeFinanciamentoEntity : BasicEntity
    {
        /// <summary>
        /// The database assigns Id on insert, and LINQ to SQL writes it back to this property after
        /// SubmitChanges; it is 0 before that.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }
        [Column] public string Numero { get; set; }
        [Column] public int IdEmpresa { get; set; }
        [Column] public int IdFornecedor { get; set; }
        [Column] public int? IdCategoria { get; set; }
        [Column] public DateTime DataDaContratacao { get; set; }
        [Column] public string Objeto { get; set; }
        [Column] public string Garantia { get; set; }
        [Column] public string TipoDeRecurso { get; set; }
        [Column] public decimal TaxaEfetivaDeJuros { get; set; }
        [Column] public decimal ValorTomado { get; set; }
        [Column] public decimal ValorTotalDoInvestimento { get; set; }
        [Column] public int? IdMoeda { get; set; }
        /// <summary>
        /// IdMoeda and TaxaDeCambioInicial are both nullable, and nothing in this class requires
        /// them to be set together.
        /// </summary>
        [Column] public decimal? TaxaDeCambioInicial { get; set; }
        [Column] public int? IdSituacaoDoCambio { get; set; }
        [Column] public int? IdAnoAgricola { get; set; }
        [Column] public int? IdUnidadeDeNegocio { get; set; }
        [Column] public int? IdImovelRural { get; set; }
        [Column] public int? IdContaCredito { get; set; }
    }

    /// <summary>
    /// An instalment of a financing contract and the payable it is paid through.
    /// </summary>
    [Table(Name = "ParcelaDeContratoDeFinanciamento")]
    public class ParcelaDeContratoDeFinanciamentoEntity : BasicEntity
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get; set; }
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get; set; }
        /// <summary>
        /// Holds ContratoDeFinanciamentoEntity.Id. No Association attribute is declared, so LINQ to
        /// SQL does not load the contract through it.
        /// </summary>
        [Column] public int IdContrato { get; set; }
        [Column] public string NumeroParcela { get; set; }
        [Column] public DateTime DataVencimento { get; set; }
        [Column] public decimal ValorPrincipal { get; set; }
        [Column] public decimal ValorDosJuros { get; set; }
        [Column] public decimal ValorOutrosAcrescimosEDescontos { get; set; }
        [Column] public decimal? ValorPrincipalEmMoedaEstrangeira { get; set; }
        [Column] public decimal? ValorDosJurosEmMoedaEstrangeira { get; set; }
        /// <summary>
        /// Nullable, so an instalment row can exist with no payable linked.
        /// </summary>
        [Column] public int? IdContaAPagar { get; set; }
    }
}
