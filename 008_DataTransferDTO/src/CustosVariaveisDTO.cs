using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Variable-cost sheet of one account and one budget version: one row (item) per field and
    /// one column per stock item with its price; each cell holds the coefficient of use (quantity
    /// of the item per unit of area).
    /// </summary>
    public class CustosVariaveisDTO
    {
        public int IdContaContabil { get; set; }

        public int IdVersao { get; set; }

        public List<ItemDTO> Itens { get; set; }

        public List<ColunaDTO> Colunas { get; set; }

        /// <summary>
        /// One row of the sheet: a field, its area and the area entered for the budget, and one
        /// coefficient per column (indexed by ColunaDTO.Index; null for an empty cell).
        /// </summary>
        public class ItemDTO
        {
            public int IdLavoura { get; set; }

            public decimal AreaDaLavoura { get; set; }

            public decimal AreaInformada { get; set; }

            public List<decimal?> Coeficientes { get; set; }

            /// <summary>
            /// Cost of one cell: the coefficient of use times the price of the item times the
            /// entered area, unrounded.
            /// </summary>
            public decimal CustoTotalDaCelula(decimal coeficienteDeUso, decimal preco)
            {
                return coeficienteDeUso * preco * this.AreaInformada;
            }

            /// <summary>
            /// A cost spread over the entered area; zero when no area was entered.
            /// </summary>
            public decimal CustoPorUnidadeDeArea(decimal custoTotal)
            {
                if (this.AreaInformada == decimal.Zero)
                {
                    return decimal.Zero;
                }
                return custoTotal / this.AreaInformada;
            }
        }

        /// <summary>
        /// One column of the sheet: its position in the coefficients of every row, the stock item
        /// (null for a column without item, which carries no cost) and its unit price.
        /// </summary>
        public class ColunaDTO
        {
            public int Index { get; set; }

            public int? IdItemDeEstoque { get; set; }

            public decimal Preco { get; set; }
        }
    }
}
