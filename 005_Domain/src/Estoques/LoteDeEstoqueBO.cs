/*
 * Records a stock lot: the item it belongs to, its number and an optional expiry date, each setter
 * notifying only on a real change.
 */
using System;

namespace Domain.Estoques
{
    /// <summary>
    /// A lot of one stock item, identified to users by its number.
    /// </summary>
    public class LoteDeEstoqueBO : BasicBO
    {
        private int idItemDeEstoque;
        private string numero;
        /// <summary>
        /// Null means the lot has no expiry; Nullable.Equals makes null to a date a change, and a
        /// date that differs only in time of day also counts as one.
        /// </summary>
        private DateTime? dataDeValidade;

        public int IdItemDeEstoque
        {
            get => idItemDeEstoque;
            set
            {
                if (idItemDeEstoque == value)
                {
                    return;
                }
                idItemDeEstoque = value;
                OnPropertyChanged(nameof(IdItemDeEstoque));
            }
        }

        public string Numero
        {
            get => numero;
            set
            {
                // Ordinal comparison, so lot numbers "a1" and "A1" are different values here and
                // the change notifies.
                if (string.Equals(numero, value, StringComparison.Ordinal))
                {
                    return;
                }
                numero = value;
                OnPropertyChanged(nameof(Numero));
            }
        }

        public DateTime? DataDeValidade
        {
            get => dataDeValidade;
            set
            {
                if (Nullable.Equals(dataDeValidade, value))
                {
                    return;
                }
                dataDeValidade = value;
                OnPropertyChanged(nameof(DataDeValidade));
            }
        }
    }
}
