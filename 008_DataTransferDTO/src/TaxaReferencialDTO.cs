/*
 * Holds a reference rate and its latest value as bindable state. Each setter skips equal values
 * and otherwise stores the value and raises PropertyChanged with event args from Args.
 */
using System;
using System.ComponentModel;

namespace DataTransfer.DTO
{
    public class TaxaReferencialDTO : INotifyPropertyChanged
    {
        private int _Id;

        public int Id
        {
            get { return _Id; }
            set
            {
                if (_Id == value) return;
                _Id = value;
                OnPropertyChanged(Args.Id);
            }
        }

        private Byte[] _TimeStamp;

        public Byte[] TimeStamp
        {
            get { return _TimeStamp; }
            set
            {
                // Reference comparison on the array, so a new array with identical bytes still
                // notifies.
                if (object.Equals(_TimeStamp, value)) return;
                _TimeStamp = value;
                OnPropertyChanged(Args.TimeStamp);
            }
        }

        private String _Nome;
        public String Nome
        {
            get { return _Nome; }
            set
            {
                if (String.Equals(_Nome, value, StringComparison.Ordinal)) return;
                _Nome = value;
                OnPropertyChanged(Args.Nome);
            }
        }

        private Boolean _IsAtiva;
        public Boolean IsAtiva
        {
            get { return _IsAtiva; }
            set
            {
                if (_IsAtiva == value) return;
                _IsAtiva = value;
                OnPropertyChanged(Args.IsAtiva);
            }
        }

        private DateTime _UltimaDataDeReferencia;
        public DateTime UltimaDataDeReferencia
        {
            get { return _UltimaDataDeReferencia; }
            set
            {
                // The value is stored with whatever Kind it arrives with. Because DateTime.Equals
                // compares ticks only, a new value that differs only in Kind counts as equal and
                // is not stored.
                if (DateTime.Equals(_UltimaDataDeReferencia, value)) return;
                _UltimaDataDeReferencia = value;
                OnPropertyChanged(Args.UltimaDataDeReferencia);
            }
        }

        private Decimal _UltimoValor;
        public Decimal UltimoValor
        {
            get { return _UltimoValor; }
            set
            {
                // Equality ignores decimal scale, so 1.50 over 1.5 raises nothing and the stored
                // scale stays.
                if (Decimal.Equals(_UltimoValor, value)) return;
                _UltimoValor = value;
                OnPropertyChanged(Args.UltimoValor);
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run synchronously on the caller's thread, and nothing happens when there are
        /// none.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
