/*
 * Holds one BRANELORSmart integration log entry whose setters raise PropertyChanged, through the
 * base NotifyPropertyChanged, only when the stored value actually differs; the three counters are
 * independent fields that nothing here ties to one another.
 */
using System;

namespace Domain.BRANELORSmart
{
    /// <summary>
    /// One entry of the BRANELORSmart integration log: where it came from, the data exchanged and how
    /// many items succeeded or failed.
    /// </summary>
    public class EventoBRANELORSmartBO : BasicBO
    {
        private DateTime dataEHora;

        public DateTime DataEHora
        {
            get
            {
                return dataEHora;
            }
            set
            {
                // Equal values return before the field is written, so assigning the same timestamp
                // again raises no event.
                if (dataEHora == value)
                    return;
                dataEHora = value;
                NotifyPropertyChanged(nameof(DataEHora));
            }
        }

        private int numeroDeItens;

        public int NumeroDeItens
        {
            get
            {
                return numeroDeItens;
            }
            set
            {
                // Any int is accepted, negatives included, and no check relates NumeroDeSucessos
                // or NumeroDeExcecoes to this total.
                if (numeroDeItens == value)
                    return;
                numeroDeItens = value;
                NotifyPropertyChanged(nameof(NumeroDeItens));
            }
        }

        private int numeroDeSucessos;

        public int NumeroDeSucessos
        {
            get
            {
                return numeroDeSucessos;
            }
            set
            {
                if (numeroDeSucessos == value)
                    return;
                numeroDeSucessos = value;
                NotifyPropertyChanged(nameof(NumeroDeSucessos));
            }
        }

        private int numeroDeExcecoes;

        public int NumeroDeExcecoes
        {
            get
            {
                return numeroDeExcecoes;
            }
            set
            {
                if (numeroDeExcecoes == value)
                    return;
                numeroDeExcecoes = value;
                NotifyPropertyChanged(nameof(NumeroDeExcecoes));
            }
        }

        private string origem;

        public string Origem
        {
            get
            {
                return origem;
            }
            set
            {
                // Ordinal comparison means a change of letter case alone counts as a change and is
                // reported; null assigned over null is equal and skipped.
                if (String.Equals(origem, value, StringComparison.Ordinal))
                    return;
                origem = value;
                // NotifyPropertyChanged only forwards to OnPropertyChanged in the base class, so
                // subscribers receive the same event every other business object raises.
                NotifyPropertyChanged(nameof(Origem));
            }
        }

        private string dados;

        public string Dados
        {
            get
            {
                return dados;
            }
            set
            {
                // The ordinal comparison walks both strings, so assigning a long payload costs a
                // full comparison before any write.
                if (String.Equals(dados, value, StringComparison.Ordinal))
                    return;
                dados = value;
                NotifyPropertyChanged(nameof(Dados));
            }
        }

        private string excecoes;

        public string Excecoes
        {
            get
            {
                return excecoes;
            }
            set
            {
                if (String.Equals(excecoes, value, StringComparison.Ordinal))
                    return;
                excecoes = value;
                NotifyPropertyChanged(nameof(Excecoes));
            }
        }
    }
}
