/*
 * Maps rows of view_consumoDeIngredienteDeRacaoPorLote for LINQ to SQL queries. Every column skips
 * update checks and none is a primary key, so LINQ to SQL cannot write rows back through this
 * type. Only DataDeProducao, IdIngrediente, IdLote and QuantidadeDeIngredienteUtilizada are
 * non-nullable; the rest accept NULL from the view.
 */
using System.Data.Linq.Mapping;
using System;

namespace DataAccess.DBView
{
    [Table(Name = "view_consumoDeIngredienteDeRacaoPorLote")]
    public class ConsumoDeIngredienteDeRacaoPorLoteDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime DataDeProducao { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? NumeroDaBatelada { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)] 
        public int? IdProduto { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdPedido { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? DataDeEmissaoDoPedido { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? IdGranja { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdIngrediente { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdLote { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? QuantidadeProduzida { get; set; }

        /// <summary>
        /// Non-nullable, unlike QuantidadeProduzida above; a NULL here makes reading the row fail.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal QuantidadeDeIngredienteUtilizada { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeDaGranja { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeDoProduto { get; set; }
    }
}
