/*
 * Maps a ContaContabil row of the chart of accounts for LINQ to SQL, with underscore-prefixed
 * backing fields declared first and one notifying property per column. Each setter returns early
 * when the new value equals the stored one, and otherwise stores it and calls
 * NotifyPropertyChanged. Strings are compared ordinally, while nullable Ids and the timestamp go
 * through object.Equals. The hierarchy is held only as the nullable IdContaMae plus Grau. Nothing
 * in the class checks that Grau matches the depth of Classificacao or of the parent chain.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An account of the chart of accounts: name, classification code (e.g. 1.1.01.001) and its degree, parent account and reduced code; nature (D/C); the income-statement group and the variable-cost type it is reported under; whether postings must carry a cost centre or a business unit; the IRPF account it maps to.
    /// </summary>
    [Table(Name = "ContaContabil")]
    public class ContaContabilEntity : BasicEntity
    {
        /// <summary>
        /// Backing fields. The Column attributes set no Storage, so LINQ to SQL fills these fields
        /// through the property setters when loading rows.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private string _nome;
        private string _classificacao;
        private int _codigoReduzido;
        private int _grau;
        private int? _idContaMae;
        private string _natureza;
        private string _grupoDoDRE;
        private string _tipoDeCustoVariavel;
        private bool _exigeCentroDeCustos;
        private bool _exigeUnidadeDeNegocios;
        private int? _idContaIRPF;

        /// <summary>
        /// Database-generated key: a new account has Id 0 until it is submitted, and the generated
        /// value is then read back.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                // The array is compared by reference, so a new array with identical bytes still
                // notifies.
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        [Column]
        public string Nome
        {
            get => _nome;
            set
            {
                if (string.Equals(_nome, value, StringComparison.Ordinal)) return;
                _nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }

        [Column]
        public string Classificacao
        {
            get => _classificacao;
            set
            {
                if (string.Equals(_classificacao, value, StringComparison.Ordinal)) return;
                _classificacao = value;
                NotifyPropertyChanged(nameof(Classificacao));
            }
        }

        /// <summary>
        /// CodigoReduzido is an int, so a leading zero is lost: 0123 is stored as 123.
        /// </summary>
        [Column]
        public int CodigoReduzido
        {
            get => _codigoReduzido;
            set
            {
                if (_codigoReduzido == value) return;
                _codigoReduzido = value;
                NotifyPropertyChanged(nameof(CodigoReduzido));
            }
        }

        [Column]
        public int Grau
        {
            get => _grau;
            set
            {
                if (_grau == value) return;
                _grau = value;
                NotifyPropertyChanged(nameof(Grau));
            }
        }

        [Column]
        public int? IdContaMae
        {
            get => _idContaMae;
            set
            {
                // Null and null compare equal and return early, while changing null to 5 notifies.
                if (Equals(_idContaMae, value)) return;
                _idContaMae = value;
                NotifyPropertyChanged(nameof(IdContaMae));
            }
        }

        [Column]
        public string Natureza
        {
            get => _natureza;
            set
            {
                // Natureza is a free string here. No setter limits it to D or C, and "d" differs
                // from "D" under ordinal comparison.
                if (string.Equals(_natureza, value, StringComparison.Ordinal)) return;
                _natureza = value;
                NotifyPropertyChanged(nameof(Natureza));
            }
        }

        [Column]
        public string GrupoDoDRE
        {
            get => _grupoDoDRE;
            set
            {
                if (string.Equals(_grupoDoDRE, value, StringComparison.Ordinal)) return;
                _grupoDoDRE = value;
                NotifyPropertyChanged(nameof(GrupoDoDRE));
            }
        }

        [Column]
        public string TipoDeCustoVariavel
        {
            get => _tipoDeCustoVariavel;
            set
            {
                if (string.Equals(_tipoDeCustoVariavel, value, StringComparison.Ordinal)) return;
                _tipoDeCustoVariavel = value;
                NotifyPropertyChanged(nameof(TipoDeCustoVariavel));
            }
        }

        [Column]
        public bool ExigeCentroDeCustos
        {
            get => _exigeCentroDeCustos;
            set
            {
                // Both flags default to false, so a new account requires neither a cost centre nor
                // a business unit until they are set.
                if (_exigeCentroDeCustos == value) return;
                _exigeCentroDeCustos = value;
                NotifyPropertyChanged(nameof(ExigeCentroDeCustos));
            }
        }

        [Column]
        public bool ExigeUnidadeDeNegocios
        {
            get => _exigeUnidadeDeNegocios;
            set
            {
                if (_exigeUnidadeDeNegocios == value) return;
                _exigeUnidadeDeNegocios = value;
                NotifyPropertyChanged(nameof(ExigeUnidadeDeNegocios));
            }
        }

        /// <summary>
        /// Nullable link to an IRPF account; null and null compare equal and do not notify.
        /// </summary>
        [Column]
        public int? IdContaIRPF
        {
            get => _idContaIRPF;
            set
            {
                if (Equals(_idContaIRPF, value)) return;
                _idContaIRPF = value;
                NotifyPropertyChanged(nameof(IdContaIRPF));
            }
        }
    }
}
