using System;

namespace Domain.Estoques
{
    /// <summary>
    /// A unit of measure. A unit that is a multiple of another names that base unit in IdUnidadeBasica
    /// and holds Multiplo base units (a 50 kg bag: base unit kg, Multiplo 50).
    /// </summary>
    public class UnidadeDeMedidaBO : BasicBO
    {
        private string abreviatura;
        private string nome;
        private int? idUnidadeBasica;
        private decimal multiplo;
        private bool isAtiva;

        public string Abreviatura
        {
            get => abreviatura;
            set
            {
                if (string.Equals(abreviatura, value, StringComparison.Ordinal))
                {
                    return;
                }
                abreviatura = value;
                OnPropertyChanged(nameof(Abreviatura));
            }
        }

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

        public int? IdUnidadeBasica
        {
            get => idUnidadeBasica;
            set
            {
                if (Nullable.Equals(idUnidadeBasica, value))
                {
                    return;
                }
                idUnidadeBasica = value;
                OnPropertyChanged(nameof(IdUnidadeBasica));
            }
        }

        public decimal Multiplo
        {
            get => multiplo;
            set
            {
                if (decimal.Equals(multiplo, value))
                {
                    return;
                }
                multiplo = value;
                OnPropertyChanged(nameof(Multiplo));
            }
        }

        public bool IsAtiva
        {
            get => isAtiva;
            set
            {
                if (isAtiva == value)
                {
                    return;
                }
                isAtiva = value;
                OnPropertyChanged(nameof(IsAtiva));
            }
        }

        /// <summary>
        /// Kg in one unit (60 for a 60 kg bag); null when the unit is not a weight.
        /// </summary>
        /// <summary>
        /// True when the other unit measures the same thing: it is this unit, or both have the same
        /// base unit (a unit with no base unit is its own base).
        /// </summary>
        public bool IsCompativel(int idOutraUnidade)
        {
            if (idOutraUnidade == Id)
            {
                return true;
            }
            UnidadeDeMedidaBO outra = repositorio.UnidadesDeMedida.ConsultaUnidade(idOutraUnidade);
            return outra != null && (outra.IdUnidadeBasica ?? outra.Id) == (IdUnidadeBasica ?? Id);
        }

        public decimal? FatorDeConversaoParaKg { get; set; }
    }
}
