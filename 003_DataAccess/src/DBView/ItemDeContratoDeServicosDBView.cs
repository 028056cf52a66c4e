/*
 * Maps view_itemDeContratoDeServicos rows for read-only LINQ to SQL queries, with one row per
 * IdItem under its IdContrato.
 */
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_itemDeContratoDeServicos")]
    public class ItemDeContratoDeServicosDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdItem { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdContrato { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string FormaDeRemuneracao { get; set; }

        /// <summary>
        /// DbType declares the column as smallint while the property is bool, so LINQ to SQL
        /// converts between the two types when reading.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "smallint")]
        public bool Ativo { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ValorTotal { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ValorMensal { get; set; }
    }
}
