/*
 * Maps each row of the viewBI_LancamentoContabil database view to an object that LINQ to SQL can
 * return from queries. No Column attribute gives a Name, so each property name must match a column
 * name in the view. Every column uses UpdateCheck.Never, so none takes part in optimistic
 * concurrency checks. No column is marked IsPrimaryKey, so LINQ to SQL will not insert, update or
 * delete through this type and it serves for reading only.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "viewBI_LancamentoContabil")]
    public class BILancamentoContabilDBView
    {
        /// <summary>
        /// Non-nullable int: if the view ever returns NULL here, LINQ to SQL fails while
        /// materializing the row instead of yielding a default.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLancamento { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataReferencia { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Historico { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string ComplementoDoHistorico { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NumeroDocumento { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Origem { get; set; }

        /// <summary>
        /// Nullable, unlike IdLancamento, so a row with no origin id reads as null rather than
        /// failing.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdOrigem { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string RazaoSocialEmpresa { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeFantasiaEmpresa { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string AnoAgricola { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Classificacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string ContaContabil { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? CodigoReduzido { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string RazaoSocialClifor { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeFantasiaClifor { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string UnidadeDeNegocio { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string CentroDeCusto { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Fazenda { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Talhao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Cultura { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Safra { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Variedade { get; set; }

        /// <summary>
        /// AreaLavoura accepts NULL, but the three amount columns below are plain decimals and the
        /// view must return a value for each on every row.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)] 
        public decimal? AreaLavoura { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ValorTotal { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ValorDebito { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ValorCredito { get; set; }
    }
}
