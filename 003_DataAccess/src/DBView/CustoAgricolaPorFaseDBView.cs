/*
 * Maps each row of the database view view_custoAgricolaPorFase to an object for LINQ to SQL, one
 * property per column. Each column name comes from its property name, since no Column attribute
 * sets Name. No column is marked IsPrimaryKey, so LINQ to SQL treats these objects as read-only.
 */
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_custoAgricolaPorFase")]
    public class CustoAgricolaPorFaseDBView
    {
        /// <summary>
        /// UpdateCheck.Never leaves a column out of the optimistic concurrency comparison, and
        /// every column here carries it.
        /// </summary>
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

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal Area { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Fase { get; set; }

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
