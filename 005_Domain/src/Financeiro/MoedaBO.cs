/*
 * A currency's name and symbol, each kept in a field whose setter calls NotifyPropertyChanged only
 * when the value actually changes.
 */
using System;

namespace Domain.Financeiro
{
    /// <summary>
    /// A currency; the real is Id 1, any other is a foreign currency.
    /// </summary>
    public class MoedaBO : BasicBO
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
                // The comparison is ordinal, so a value that differs only in case counts as a
                // change and is notified, while setting the same string, or null over null,
                // returns without notifying.
                if (String.Equals(nome, value, StringComparison.Ordinal))
                    return;
                nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }

        private string simbolo;

        public string Simbolo
        {
            get
            {
                return simbolo;
            }
            set
            {
                if (String.Equals(simbolo, value, StringComparison.Ordinal))
                    return;
                simbolo = value;
                NotifyPropertyChanged(nameof(Simbolo));
            }
        }
    }
}
