/*
 * Holds one storage contract and its product lines as bindable state. Each property setter
 * compares the new value with the stored one and returns early when they are equal. Otherwise it
 * stores the value and raises PropertyChanged with a prebuilt event-args object taken from Args.
 * The nested Produto class repeats the same pattern for each product line, and those lines are
 * collected in Produtos. Listeners such as UI bindings only hear about assignments made through
 * setters; nothing inside these classes raises events on its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DataTransfer.DTO
{
    public class ContratoDeArmazenagemDTO : INotifyPropertyChanged
    {
        private int _Id;

        public int Id
        {
            get { return _Id; }
            set
            {
                // The equality guard suppresses redundant notifications, so assigning 5 over a
                // stored 5 stores nothing and raises nothing.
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
                // object.Equals on arrays compares references, not bytes: a new array with the
                // same contents is still stored and raises TimeStamp, while reassigning the same
                // array instance does nothing.
                if (object.Equals(_TimeStamp, value)) return;
                _TimeStamp = value;
                OnPropertyChanged(Args.TimeStamp);
            }
        }

        private DateTime _Data;

        public DateTime Data
        {
            get { return _Data; }
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind, so a value with the same
                // clock time but a different Kind is treated as unchanged and the stored Kind is
                // kept.
                if (DateTime.Equals(_Data, value)) return;
                // SpecifyKind relabels the value as UTC without shifting it: 10:00 with Kind Local
                // is stored as 10:00 with Kind Utc, not converted to the corresponding UTC
                // instant.
                _Data = DateTime.SpecifyKind(value, DateTimeKind.Utc);
                OnPropertyChanged(Args.Data);
            }
        }

        private Int32? _IdAnoAgricola;

        public Int32? IdAnoAgricola
        {
            get { return _IdAnoAgricola; }
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus a number as different,
                // so clearing a set value and setting a cleared one both notify.
                if (Nullable.Equals(_IdAnoAgricola, value)) return;
                _IdAnoAgricola = value;
                OnPropertyChanged(Args.IdAnoAgricola);
            }
        }

        private String _Safra;

        public String Safra
        {
            get { return _Safra; }
            set
            {
                // Ordinal comparison is case-sensitive and culture-insensitive, so changing "Soja"
                // to "soja" counts as a change; null and an empty string also count as different.
                if (String.Equals(_Safra, value, StringComparison.Ordinal)) return;
                _Safra = value;
                OnPropertyChanged(Args.Safra);
            }
        }

        private Int32 _IdEmpresa;

        public Int32 IdEmpresa
        {
            get { return _IdEmpresa; }
            set
            {
                if (_IdEmpresa == value) return;
                _IdEmpresa = value;
                OnPropertyChanged(Args.IdEmpresa);
            }
        }

        private Int32? _IdCliente;

        public Int32? IdCliente
        {
            get { return _IdCliente; }
            set
            {
                if (Nullable.Equals(_IdCliente, value)) return;
                _IdCliente = value;
                OnPropertyChanged(Args.IdCliente);
            }
        }

        private Int32 _IdLocalDeArmazenagem;

        public Int32 IdLocalDeArmazenagem
        {
            get { return _IdLocalDeArmazenagem; }
            set
            {
                if (_IdLocalDeArmazenagem == value) return;
                _IdLocalDeArmazenagem = value;
                OnPropertyChanged(Args.IdLocalDeArmazenagem);
            }
        }

        private Int32? _IdUnidadeDeNegocio;

        public Int32? IdUnidadeDeNegocio
        {
            get { return _IdUnidadeDeNegocio; }
            set
            {
                if (Nullable.Equals(_IdUnidadeDeNegocio, value)) return;
                _IdUnidadeDeNegocio = value;
                OnPropertyChanged(Args.IdUnidadeDeNegocio);
            }
        }

        private Boolean _Ativo;

        public Boolean Ativo
        {
            get { return _Ativo; }
            set
            {
                if (_Ativo == value) return;
                _Ativo = value;
                OnPropertyChanged(Args.Ativo);
            }
        }

        /// <summary>
        /// Starts as an empty list, so readers can enumerate it without a null check unless a
        /// caller later assigns null.
        /// </summary>
        private List<Produto> _Produtos = new List<Produto>();

        public List<Produto> Produtos
        {
            get { return _Produtos; }
            set
            {
                // This is a reference comparison: only replacing the list object notifies, and
                // adding or removing items in the current list raises no PropertyChanged.
                if (object.Equals(_Produtos, value)) return;
                _Produtos = value;
                OnPropertyChanged(Args.Produtos);
            }
        }

        private String _NomeDoCliente;

        public String NomeDoCliente
        {
            get { return _NomeDoCliente; }
            set
            {
                if (String.Equals(_NomeDoCliente, value, StringComparison.Ordinal)) return;
                _NomeDoCliente = value;
                OnPropertyChanged(Args.NomeDoCliente);
            }
        }

        private String _NomeDoLocalDeArmazenagem;

        public String NomeDoLocalDeArmazenagem
        {
            get { return _NomeDoLocalDeArmazenagem; }
            set
            {
                if (String.Equals(_NomeDoLocalDeArmazenagem, value, StringComparison.Ordinal)) return;
                _NomeDoLocalDeArmazenagem = value;
                OnPropertyChanged(Args.NomeDoLocalDeArmazenagem);
            }
        }

        /// <summary>
        /// The attribute targets the compiler-generated delegate field behind the event, so a
        /// serializer that honors NonSerialized skips the subscriber list instead of trying to
        /// serialize handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional invoke reads the delegate once and does nothing when no one is
            // subscribed; handlers run synchronously on the caller's thread.
            PropertyChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Each product line has its own PropertyChanged, separate from the contract's, so a change
        /// to a Produto is not reported to listeners of the containing contract.
        /// </summary>
        public class Produto : INotifyPropertyChanged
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

            private Int32 _IdContrato;

            public Int32 IdContrato
            {
                get { return _IdContrato; }
                set
                {
                    if (_IdContrato == value) return;
                    _IdContrato = value;
                    OnPropertyChanged(Args.IdContrato);
                }
            }

            private Int32 _IdItemDeEstoque;

            public Int32 IdItemDeEstoque
            {
                get { return _IdItemDeEstoque; }
                set
                {
                    if (_IdItemDeEstoque == value) return;
                    _IdItemDeEstoque = value;
                    OnPropertyChanged(Args.IdItemDeEstoque);
                }
            }

            private string _NomeDoItemDeEstoque;
            public string NomeDoItemDeEstoque
            {
                get { return _NomeDoItemDeEstoque; }
                set
                {
                    if (string.Equals(_NomeDoItemDeEstoque, value, StringComparison.Ordinal)) return;
                    _NomeDoItemDeEstoque = value;
                    OnPropertyChanged(Args.NomeDoItemDeEstoque);
                }
            }

            private Int32? _IdTabelaDeCustosDeRecepcao;

            public Int32? IdTabelaDeCustosDeRecepcao
            {
                get { return _IdTabelaDeCustosDeRecepcao; }
                set
                {
                    if (Nullable.Equals(_IdTabelaDeCustosDeRecepcao, value)) return;
                    _IdTabelaDeCustosDeRecepcao = value;
                    OnPropertyChanged(Args.IdTabelaDeCustosDeRecepcao);
                }
            }

            private Decimal _QuantidadeContratada;

            public Decimal QuantidadeContratada
            {
                get { return _QuantidadeContratada; }
                set
                {
                    // Decimal.Equals compares numeric value regardless of scale: setting 10.00
                    // over 10.0 counts as equal, raises nothing and keeps the stored 10.0 with its
                    // original scale.
                    if (Decimal.Equals(_QuantidadeContratada, value)) return;
                    _QuantidadeContratada = value;
                    OnPropertyChanged(Args.QuantidadeContratada);
                }
            }

            private String _FormaDeCobrancaDosCustosDeRecepcao;

            public String FormaDeCobrancaDosCustosDeRecepcao
            {
                get { return _FormaDeCobrancaDosCustosDeRecepcao; }
                set
                {
                    if (String.Equals(_FormaDeCobrancaDosCustosDeRecepcao, value, StringComparison.Ordinal)) return;
                    _FormaDeCobrancaDosCustosDeRecepcao = value;
                    OnPropertyChanged(Args.FormaDeCobrancaDosCustosDeRecepcao);
                }
            }

            private String _FormaDeCobrancaDosCustosDeArmazenagem;

            public String FormaDeCobrancaDosCustosDeArmazenagem
            {
                get { return _FormaDeCobrancaDosCustosDeArmazenagem; }
                set
                {
                    if (String.Equals(_FormaDeCobrancaDosCustosDeArmazenagem, value, StringComparison.Ordinal)) return;
                    _FormaDeCobrancaDosCustosDeArmazenagem = value;
                    OnPropertyChanged(Args.FormaDeCobrancaDosCustosDeArmazenagem);
                }
            }

            private Decimal? _TaxaDeArmazenagem;

            public Decimal? TaxaDeArmazenagem
            {
                get { return _TaxaDeArmazenagem; }
                set
                {
                    // The nullable decimal comparison follows the same scale-insensitive rule,
                    // with null equal only to null.
                    if (Nullable.Equals(_TaxaDeArmazenagem, value)) return;
                    _TaxaDeArmazenagem = value;
                    OnPropertyChanged(Args.TaxaDeArmazenagem);
                }
            }

            private Decimal? _PercentagemDeQuebraTecnica;

            public Decimal? PercentagemDeQuebraTecnica
            {
                get { return _PercentagemDeQuebraTecnica; }
                set
                {
                    if (Nullable.Equals(_PercentagemDeQuebraTecnica, value)) return;
                    _PercentagemDeQuebraTecnica = value;
                    OnPropertyChanged(Args.PercentagemDeQuebraTecnica);
                }
            }

            /// <summary>
            /// Same serialization exclusion for the subscriber list as on the contract's event.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
            {
                PropertyChanged?.Invoke(this, eventArgs);
            }
        }
    }
}
