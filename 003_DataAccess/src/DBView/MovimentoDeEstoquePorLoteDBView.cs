/*
 * Maps rows of a database view to a LINQ to SQL entity giving, per lot id, first and last use
 * dates and entry and exit quantities.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_movimentoDeEstoquePorLote")]
    public class MovimentoDeEstoquePorLoteDBView
    {
        /// <summary>
        /// UpdateCheck.Never leaves each column out of LINQ to SQL's optimistic concurrency check
        /// on update.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLote { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? PrimeiroUso { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? UltimoUso { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal QuantidadeEntrada { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal QuantidadeSaida { get; set; }
    }

}
