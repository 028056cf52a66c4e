/*
 * Maps a debit note row to LINQ to SQL using the same setter rule as the other entities. A setter
 * returns early on an equal value; otherwise it stores the value and calls NotifyPropertyChanged.
 * IdEmpresa and IdCliente are plain ints with no navigation properties, so the class holds no
 * references to the related rows.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A debit note issued by a company to a client for a service, billed by a fatura of services.
    /// </summary>
    [Table(Name = "NotaDeDebito")]
    public class NotaDeDebitoEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idEmpresa;
        private int _idCliente;
        private DateTime _dataDeEmissao;
        private decimal _valorTotal;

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

        /// <summary>
        /// IdEmpresa holds 0 on a new instance, and nothing in this class stops a note from being
        /// saved with that value.
        /// </summary>
        [Column]
        public int IdEmpresa
        {
            get => _idEmpresa;
            set
            {
                if (_idEmpresa == value) return;
                _idEmpresa = value;
                NotifyPropertyChanged(nameof(IdEmpresa));
            }
        }

        [Column]
        public int IdCliente
        {
            get => _idCliente;
            set
            {
                if (_idCliente == value) return;
                _idCliente = value;
                NotifyPropertyChanged(nameof(IdCliente));
            }
        }

        [Column]
        public DateTime DataDeEmissao
        {
            get => _dataDeEmissao;
            set
            {
                // DateTime == compares ticks only and ignores Kind. A UTC value and a local value
                // with the same ticks count as equal, so the new Kind is not stored.
                if (_dataDeEmissao == value) return;
                _dataDeEmissao = value;
                NotifyPropertyChanged(nameof(DataDeEmissao));
            }
        }

        [Column]
        public decimal ValorTotal
        {
            get => _valorTotal;
            set
            {
                // decimal == ignores scale, so replacing 100.0 with 100.00 returns early. Negative
                // totals are accepted without a check.
                if (_valorTotal == value) return;
                _valorTotal = value;
                NotifyPropertyChanged(nameof(ValorTotal));
            }
        }
    }
}
