/*
 * Maps view_custoAgricolaPorEtapa rows for LINQ to SQL queries, carrying text columns from
 * AnoAgricola through Insumo plus two amounts. No column is a primary key and each skips update
 * checks, so the type is read-only. Properties match view columns by name.
 */
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_custoAgricolaPorEtapa")]
    public class CustoAgricolaPorEtapaDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string AnoAgricola { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Safra { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Cultura { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Variedade { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Fazenda { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Talhao { get; set; }

        /// <summary>
        /// Area is a non-nullable decimal, as is Valor below; the view must supply a number for
        /// both on every row, or materializing the row fails.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal Area { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Etapa { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Operacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Classificacao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Conta { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Insumo { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal Valor { get; set; }
    }
}
