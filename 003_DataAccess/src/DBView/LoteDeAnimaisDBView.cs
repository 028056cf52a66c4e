/*
 * Maps view_loteDeAnimais rows for read-only LINQ to SQL queries, giving each lot's location,
 * number and entry and exit dates.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_loteDeAnimais")]
    public class LoteDeAnimaisDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLote { get; set; }
        
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLocal { get; set; }
        
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Numero { get; set; }
        
        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataDaEntrada { get; set; }
        
        /// <summary>
        /// Nullable, unlike DataDaEntrada, so a lot whose exit date is NULL reads as null.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? DataDaSaida { get; set; }
    }
}
