using System;
using System.Globalization;

namespace Domain.Administracao
{
    /// <summary>
    /// A system parameter: a named setting whose value is kept as text (numbers, dates, flags or
    /// JSON). A protected parameter is one the users are not meant to change on the screen.
    /// </summary>
    public class ParametroDeSistemaBO : BasicBO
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
                OnPropertyChanged(nameof(Nome));
            }
        }

        private string descricao;

        public string Descricao
        {
            get
            {
                return descricao;
            }
            set
            {
                if (String.Equals(descricao, value, StringComparison.Ordinal))
                    return;
                descricao = value;
                OnPropertyChanged(nameof(Descricao));
            }
        }

        private string valor;

        public string Valor
        {
            get
            {
                return valor;
            }
            set
            {
                if (String.Equals(valor, value, StringComparison.Ordinal))
                    return;
                valor = value;
                OnPropertyChanged(nameof(Valor));
            }
        }

        private bool protegido;

        public bool Protegido
        {
            get
            {
                return protegido;
            }
            set
            {
                if (protegido == value)
                    return;
                protegido = value;
                OnPropertyChanged(nameof(Protegido));
            }
        }

        /// <summary>
        /// The value read as a whole number; a value that is empty or not a number gives 0.
        /// </summary>
        public int ValorAsInt
        {
            get
            {
                int valorAsInt;
                return Int32.TryParse(valor?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out valorAsInt) ? valorAsInt : 0;
            }
        }
    }
}
