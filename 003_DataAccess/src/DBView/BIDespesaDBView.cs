/*
 * Maps each row of a database view onto this class so LINQ to SQL queries can read it. No column
 * is marked as primary key, so the DataContext treats the type as read-only and refuses to insert,
 * update or delete it.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    /// <summary>
    /// Read-only mapping of the field-expense BI view: one posted entry line on a field's cost centre.
    /// </summary>
    [Table(Name = "viewBI_Despesa")]
    public class BIDespesaDBView
    {
        /// <summary>
        /// UpdateCheck.Never on every column keeps all of them out of any optimistic-concurrency
        /// comparison.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLancamento { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataReferencia { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Historico { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string AnoAgricola { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Safra { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Cultura { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Fazenda { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Talhao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Classificacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Conta { get; set; }

        /// <summary>
        /// Valor is non-nullable, so a NULL in the view's column makes reading the row fail instead
        /// of yielding zero.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal Valor { get; set; }
    }
}
