using System;

namespace Domain.Financeiro
{
    /// <summary>
    /// Category of loans and financings (for example costing or investment).
    /// </summary>
    public class CategoriaDeFinanciamentoBO : BasicBO
    {
        private string nome;

        public string Nome
        {
            get
            {
                return nome;
            }
            set
            {
                if (String.Equals(nome, value, StringComparison.Ordinal))
                    return;
                nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }
    }
}
