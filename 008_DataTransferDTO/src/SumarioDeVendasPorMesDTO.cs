/*
 * Monthly sales quantity per company, stock item and business unit, stored as plain
 * auto-properties without validation.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Resumo de vendas por mês. 
    /// </summary>
    public class SumarioDeVendasPorMesDTO
    {
        public int IdEmpresa { get; set; }

        public int IdItemDeEstoque { get; set; }

        public int IdUnidadeDeNegocio { get; set; }

        public int Ano { get; set; }

        public int Mes { get; set; }

        /// <summary>
        /// Set independently; nothing here derives it from Ano and Mes or checks it against them.
        /// </summary>
        public DateTime DataFinal { get; set; }

        public decimal Quantidade { get; set; }
    }
}
