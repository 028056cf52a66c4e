/*
 * Maps view_producaoPacking rows for read-only LINQ to SQL queries. Each row names an Ano, Safra,
 * farm, plot and variety, gives a harvest date range, and carries quantity columns split into
 * discards and packed categories. Only the text columns, whose reference type takes NULL anyway,
 * and AreaDaLavoura can be filled when no quantity exists; the other value columns are nullable.
 */
using System;
using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    [Table(Name = "view_producaoPacking")]
    public class ProducaoPackingDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Ano { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Safra { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeDaFazenda { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string CodigoDoTalhao { get; set; }

        /// <summary>
        /// Non-nullable decimal; a NULL area in the view makes reading the row fail.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal AreaDaLavoura { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string NomeDaVariedade { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? CicloDaVariedade { get; set; }

        /// <summary>
        /// Both harvest bounds are nullable, so a row can have no harvest dates at all.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? MenorDataDeColheita { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? MaiorDataDeColheita { get; set; }

        /// <summary>
        /// An int, unlike the decimal discard and packed columns below, so the view must return
        /// whole numbers here.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int? MateriaPrima { get; set; }

        /// <summary>
        /// The discard and packed columns all accept NULL; a query summing them must handle null
        /// values.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? DescarteDePreLimpeza { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? DescarteDeColheita { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? DescarteDeEmbalamento { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? EmbaladoSemCategoria { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? EmbaladoPremium { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? EmbaladoCat1 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? EmbaladoCat2 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? EmbaladoCat3 { get; set; }
    }
}
