/*
 * Maps view_dfc rows for read-only LINQ to SQL queries; property names must equal the view's
 * column names, no column is a primary key, and none is used in update checks.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_dfc")]
    public class DfcDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdEmpresa { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdContaCorrente { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataReferencia { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdMovimentacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Natureza { get; set; }

        /// <summary>
        /// IdUnidadeMae is the only nullable column; a NULL in any other column makes reading the
        /// row fail.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdUnidadeMae { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdContaDaDfc { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdGrupoDaDfc { get; set; }

        /// <summary>
        /// ValorDaMovimentacao and ValorDaPartida are read as separate columns; this type does not
        /// relate or combine them.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ValorDaMovimentacao { get; set; }
        
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ValorDaPartida { get; set; }
    }
}
