using System;

namespace Domain.ControleAgricola
{
    /// <summary>
    /// A crop (soybean, corn, wheat...), named next to the variety in field descriptions.
    /// </summary>
    public class CulturaBO : BasicBO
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
