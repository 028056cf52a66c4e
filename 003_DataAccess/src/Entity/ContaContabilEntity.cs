using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An account of the chart of accounts: its name, classification code (e.g. 1.1.01.001), reduced code.
    /// </summary>
    [Table(Name = "ContaContabil")]
    public class ContaContabilEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private string _nome;
        private string _classificacao;
        private string _codigoReduzido;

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

        [Column]
        public string CodigoReduzido
        {
            get => _codigoReduzido;
            set
            {
                if (string.Equals(_codigoReduzido, value, StringComparison.Ordinal)) return;
                _codigoReduzido = value;
                NotifyPropertyChanged(nameof(CodigoReduzido));
            }
        }
    }
}
