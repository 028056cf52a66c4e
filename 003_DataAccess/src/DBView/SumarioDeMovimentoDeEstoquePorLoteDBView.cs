/*
 * Maps view_sumarioDeMovimentoDeEstoquePorLote rows for read-only LINQ to SQL queries, giving per
 * IdLote a first and last use date and incoming and outgoing quantities.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_sumarioDeMovimentoDeEstoquePorLote")]
    public class SumarioDeMovimentoDeEstoquePorLoteDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLote { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? PrimeiroUso { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? UltimoUso { get; set; }

        /// <summary>
        /// Both quantities are non-nullable, so the view must return a number even for a lot
        /// without movements.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal QuantidadeEntrada { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal QuantidadeSaida { get; set; }
    }
}
