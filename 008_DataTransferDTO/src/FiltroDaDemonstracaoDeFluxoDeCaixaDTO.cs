/*
 * Holds the filter for a cash-flow statement as bindable state and can copy itself. Setters follow
 * a compare, store and notify pattern. Copia writes through those setters, so the destination
 * raises PropertyChanged for each value that differs. Clona builds a fresh instance and fills it
 * through Copia.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DataTransfer.DTO
{
    public class FiltroDaDemonstracaoDeFluxoDeCaixaDTO : INotifyPropertyChanged
    {
        private BasicPeriodoDTO _Periodo;

        public BasicPeriodoDTO Periodo
        {
            get { return _Periodo; }
            set
            {
                if (object.Equals(_Periodo, value)) return;
                _Periodo = value;
                OnPropertyChanged(Args.Periodo);
            }
        }

        private IEnumerable<Int32> _IdsEmpresas;

        public IEnumerable<Int32> IdsEmpresas
        {
            get { return _IdsEmpresas; }
            set
            {
                // object.Equals on sequences compares references, so a different collection with
                // the same ids still counts as a change and notifies.
                if (object.Equals(_IdsEmpresas, value)) return;
                _IdsEmpresas = value;
                OnPropertyChanged(Args.IdsEmpresas);
            }
        }

        private IEnumerable<Int32> _IdsContasCorrentes;

        public IEnumerable<Int32> IdsContasCorrentes
        {
            get { return _IdsContasCorrentes; }
            set
            {
                if (object.Equals(_IdsContasCorrentes, value)) return;
                _IdsContasCorrentes = value;
                OnPropertyChanged(Args.IdsContasCorrentes);
            }
        }

        private String _NomesDasEmpresas;

        public String NomesDasEmpresas
        {
            get { return _NomesDasEmpresas; }
            set
            {
                if (String.Equals(_NomesDasEmpresas, value, StringComparison.Ordinal)) return;
                _NomesDasEmpresas = value;
                OnPropertyChanged(Args.NomesDasEmpresas);
            }
        }

        private String _NomesDasContasCorrentes;

        public String NomesDasContasCorrentes
        {
            get { return _NomesDasContasCorrentes; }
            set
            {
                if (String.Equals(_NomesDasContasCorrentes, value, StringComparison.Ordinal)) return;
                _NomesDasContasCorrentes = value;
                OnPropertyChanged(Args.NomesDasContasCorrentes);
            }
        }

        private Boolean _IsIncluirQualquerEmpresa;

        public Boolean IsIncluirQualquerEmpresa
        {
            get { return _IsIncluirQualquerEmpresa; }
            set
            {
                if (_IsIncluirQualquerEmpresa == value) return;
                _IsIncluirQualquerEmpresa = value;
                OnPropertyChanged(Args.IsIncluirQualquerEmpresa);
            }
        }

        private Boolean _IsIncluirQualquerContaCorrente;

        public Boolean IsIncluirQualquerContaCorrente
        {
            get { return _IsIncluirQualquerContaCorrente; }
            set
            {
                if (_IsIncluirQualquerContaCorrente == value) return;
                _IsIncluirQualquerContaCorrente = value;
                OnPropertyChanged(Args.IsIncluirQualquerContaCorrente);
            }
        }

        public static void Copia(FiltroDaDemonstracaoDeFluxoDeCaixaDTO origem, FiltroDaDemonstracaoDeFluxoDeCaixaDTO destino)
        {
            // Periodo receives the result of Clone rather than the source's reference.
            destino.Periodo = origem.Periodo.Clone();
            // ToList materializes each id sequence into a new list at copy time, so the
            // destination no longer depends on a lazy query or collection held by the source. A
            // null sequence makes ToList throw ArgumentNullException, so both id sequences must be
            // set before copying. Because each new list is a new reference, these two setters
            // always notify.
            destino.IdsEmpresas = origem.IdsEmpresas.ToList();
            destino.IdsContasCorrentes = origem.IdsContasCorrentes.ToList();

            destino.IsIncluirQualquerEmpresa = origem.IsIncluirQualquerEmpresa;
            destino.IsIncluirQualquerContaCorrente = origem.IsIncluirQualquerContaCorrente;

            // Strings are immutable, so sharing the references is enough.
            destino.NomesDasEmpresas = origem.NomesDasEmpresas;
            destino.NomesDasContasCorrentes = origem.NomesDasContasCorrentes;
        }

        public FiltroDaDemonstracaoDeFluxoDeCaixaDTO Clona()
        {
            // A fresh instance has no subscribers, so the notifications raised during Copia reach
            // no handlers. The source's event subscriptions are never carried over, because Copia
            // only assigns properties.
            var clone = new FiltroDaDemonstracaoDeFluxoDeCaixaDTO();
            Copia(this, clone);
            return clone;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
