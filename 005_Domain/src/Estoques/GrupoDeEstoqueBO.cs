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
