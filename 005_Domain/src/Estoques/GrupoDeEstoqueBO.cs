using System;

namespace Domain.Estoques
{
    /// <summary>
    /// A group of stock items; IdContaContabil is the ledger account their stock is booked to.
    /// </summary>
    public class GrupoDeEstoqueBO : BasicBO
    {
        private string nome;
        private int idContaContabil;
        private int? idCustoDespesa;

        public string Nome
        {
            get => nome;
            set
            {
                if (string.Equals(nome, value, StringComparison.Ordinal))
                {
                    return;
                }
                nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }

        /// <summary>
        /// The cost/expense account of the group, when it has one.
        /// </summary>
        public int? IdCustoDespesa
        {
            get => idCustoDespesa;
            set
            {
                if (Nullable.Equals(idCustoDespesa, value))
                {
                    return;
                }
                idCustoDespesa = value;
                OnPropertyChanged(nameof(IdCustoDespesa));
            }
        }
        public int IdContaContabil
        {
            get => idContaContabil;
            set
            {
                if (idContaContabil == value)
                {
                    return;
                }
                idContaContabil = value;
                OnPropertyChanged(nameof(IdContaContabil));
            }
        }
    }
}
