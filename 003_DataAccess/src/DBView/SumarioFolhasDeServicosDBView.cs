/*
 * Maps view_sumarioFolhasDeServicos rows for read-only LINQ to SQL queries. Each row holds an Ano,
 * an IdEmpresa and a Cliente, followed by twelve quantity columns and twelve value columns
 * numbered 01 to 12, one property per column instead of a collection. A query that needs all
 * twelve must read each property by name. No column is a primary key and every column skips update
 * checks.
 */
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_sumarioFolhasDeServicos")]
    public class SumarioFolhasDeServicosDBView
    {
        /// <summary>
        /// Nullable, so a row with no year reads as null; IdEmpresa below is non-nullable and must
        /// always be present.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? Ano { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdEmpresa { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Cliente { get; set; }

        /// <summary>
        /// Quantidade01 through Quantidade12 are all nullable decimals, so any period with no data
        /// reads as null, not zero.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade01 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade02 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade03 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade04 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade05 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade06 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade07 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade08 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade09 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade10 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade11 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Quantidade12 { get; set; }

        /// <summary>
        /// Valor01 through Valor12 share the same numbering and nullability as the quantity columns
        /// above.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor01 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor02 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor03 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor04 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor05 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor06 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor07 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor08 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor09 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor10 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor11 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Valor12 { get; set; }
    }
}
