/*
 * Holds one field's balance as plain stored values; no property here is computed from another, so
 * production, revenues, costs and margins arrive exactly as set by whatever fills them.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The balance sheet of a field (lavoura) of an agricultural year: its production, revenues and costs.
    /// </summary>
    public class BalancoDeLavouraDTO
    {
        public int IdLavoura { get; set; }
        public string AnoAgricola { get; set; }
        public string Safra { get; set; }
        public string CodigoDoTalhao { get; set; }
        public string NomeDaFazenda { get; set; }
        public string NomeDaCultura { get; set; }
        public string NomeDaVariedade { get; set; }
        /// <summary>
        /// Both planting dates are nullable, so a field may come without a first or last planting
        /// date.
        /// </summary>
        public DateTime? DataDePlantioInicial { get; set; }
        public DateTime? DataDePlantioFinal { get; set; }
        /// <summary>
        /// Area, production and productivity are separate values; this class does not relate them
        /// to one another.
        /// </summary>
        public decimal AreaDaLavoura { get; set; }
        public decimal ProducaoDaLavoura { get; set; }
        public decimal Produtividade { get; set; }
        public decimal ReceitaBruta { get; set; }
        public decimal DeducoesDasReceitas { get; set; }
        public decimal ReceitaLiquida { get; set; }
        public decimal CustosVariaveis { get; set; }
        public decimal CustosFixos { get; set; }
        public decimal CustoTotal { get; set; }
        public decimal MargemDeContribuicao { get; set; }
        public decimal MargemLiquida { get; set; }
    }
}
