/*
 * Maps one ParcelaDeContratoDeVendaDeGraos row to LINQ to SQL and links the instalment to its
 * contract through IdContrato. The fields use underscore names, and each setter calls
 * NotifyPropertyChanged only after the value changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An instalment agreed in a grain sale contract: its date and the quantity it pays for.
    /// </summary>
    [Table(Name = "ParcelaDeContratoDeVendaDeGraos")]
    public class ParcelaDeContratoDeVendaDeGraosEntity : BasicEntity
    {
        /// <summary>
        /// Until they are set or loaded, the fields hold their defaults: zero for Id and
        /// IdContrato, DateTime.MinValue for Data and zero for Quantidade.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private int _idContrato;
        private DateTime _data;
        private decimal _quantidade;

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
        public int IdContrato
        {
            get => _idContrato;
            set
            {
                if (_idContrato == value) return;
                _idContrato = value;
                NotifyPropertyChanged(nameof(IdContrato));
            }
        }

        [Column]
        public DateTime Data
        {
            get => _data;
            set
            {
                // DateTime == compares ticks only, so setting the same instant with another Kind
                // changes nothing and raises no notification.
                if (_data == value) return;
                _data = value;
                NotifyPropertyChanged(nameof(Data));
            }
        }

        [Column]
        public decimal Quantidade
        {
            get => _quantidade;
            set
            {
                // Decimal == ignores scale. With 10.5 stored, assigning 10.50 returns early, so
                // the stored value keeps one decimal place.
                if (_quantidade == value) return;
                _quantidade = value;
                NotifyPropertyChanged(nameof(Quantidade));
            }
        }
    }
}
