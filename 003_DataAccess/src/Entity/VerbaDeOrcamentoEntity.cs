/*
 * Maps one VerbaDeOrcamento row for LINQ to SQL: an amount tied to a budget and an accounting
 * account by id, for one month held as a DateTime. Each one-line setter returns early on an equal
 * value; otherwise it stores the value and calls NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An amount of a budget: the account and the month (Competencia) it is budgeted for.
    /// </summary>
    [Table(Name = "VerbaDeOrcamento")]
    public class VerbaDeOrcamentoEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idOrcamento;
        private int _idContaContabil;
        private DateTime _competencia;
        private decimal _valor;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdOrcamento { get => _idOrcamento; set { if (_idOrcamento == value) return; _idOrcamento = value; NotifyPropertyChanged(nameof(IdOrcamento)); } }

        [Column]
        public int IdContaContabil { get => _idContaContabil; set { if (_idContaContabil == value) return; _idContaContabil = value; NotifyPropertyChanged(nameof(IdContaContabil)); } }

        /// <summary>
        /// Competencia is a full DateTime compared by ticks, so two dates in the same month but on
        /// different days differ; the month-only meaning is not enforced here.
        /// </summary>
        [Column]
        public DateTime Competencia { get => _competencia; set { if (_competencia == value) return; _competencia = value; NotifyPropertyChanged(nameof(Competencia)); } }

        [Column]
        public decimal Valor { get => _valor; set { if (_valor == value) return; _valor = value; NotifyPropertyChanged(nameof(Valor)); } }
    }
}
