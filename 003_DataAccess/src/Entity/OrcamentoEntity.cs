/*
 * Maps rows of Orcamento for LINQ to SQL. Each setter raises NotifyPropertyChanged only when the
 * value actually differs. Id comes from the database on insert, and TimeStamp is the row version
 * LINQ to SQL checks on updates and deletes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A budget: its number, version and period.
    /// </summary>
    [Table(Name = "Orcamento")]
    public class OrcamentoEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        /// <summary>
        /// Numero and Versao are separate ints that default to 0. Nothing here ties them together
        /// or checks that DataInicial is not after DataFinal.
        /// </summary>
        private int _numero;
        private int _versao;
        private DateTime _dataInicial;
        private DateTime _dataFinal;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int Numero { get => _numero; set { if (_numero == value) return; _numero = value; NotifyPropertyChanged(nameof(Numero)); } }

        [Column]
        public int Versao { get => _versao; set { if (_versao == value) return; _versao = value; NotifyPropertyChanged(nameof(Versao)); } }

        [Column]
        public DateTime DataInicial { get => _dataInicial; set { if (_dataInicial == value) return; _dataInicial = value; NotifyPropertyChanged(nameof(DataInicial)); } }

        [Column]
        public DateTime DataFinal { get => _dataFinal; set { if (_dataFinal == value) return; _dataFinal = value; NotifyPropertyChanged(nameof(DataFinal)); } }
    }
}
