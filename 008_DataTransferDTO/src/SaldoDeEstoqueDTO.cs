using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Current balance of an item at a storage location (and lot, when the balance is kept per
    /// lot): the sum of its entries minus its withdrawals.
    /// </summary>
    public class SaldoDeEstoqueDTO
    {
        public int IdLocal { get; set; }
        public int IdItem { get; set; }
        public int? IdLote { get; set; }
        public string NumeroDoLote { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }

        /// <summary>
        /// Value over quantity rounded to 4 places, 0 when there is no quantity.
        /// </summary>
        public decimal CustoMedio { get; set; }

        /// <summary>
        /// Dictionary key of a balance: location, item and lot number. A null lot number and an
        /// empty one are the same lot.
        /// </summary>
        public class ChaveLocalItem
        {
            public int IdLocal { get; }
            public int IdItem { get; }
            public string NumeroDoLote { get; }

            public ChaveLocalItem(int idLocal, int idItem, string numeroDoLote)
            {
                IdLocal = idLocal;
                IdItem = idItem;
                NumeroDoLote = numeroDoLote;
            }

            public override bool Equals(object obj)
            {
                return obj is ChaveLocalItem outra && outra.IdLocal == IdLocal && outra.IdItem == IdItem
                       && (outra.NumeroDoLote ?? string.Empty) == (NumeroDoLote ?? string.Empty);
            }

            public override int GetHashCode()
            {
                return IdLocal ^ (IdItem << 8) ^ (NumeroDoLote ?? string.Empty).GetHashCode();
            }
        }
    }
}
