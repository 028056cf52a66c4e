/*
 * Maps one purchase order instalment row for LINQ to SQL, linked to its order by IdOrdem. Id and
 * TimeStamp raise PropertyChanged only when their value changes. The data columns are plain
 * auto-properties that raise nothing.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An instalment of a purchase order: number, due date, reference month (yyyyMM) and value in the order's currency.
    /// </summary>
    [Table(Name = "ParcelaDeOrdemDeCompra")]
    public class ParcelaDeOrdemDeCompraEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// Equals compares byte arrays by reference, so assigning an array with equal contents
        /// still notifies.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column] public int IdOrdem { get; set; }
        [Column] public int NumeroParcela { get; set; }
        [Column] public DateTime DataVencimento { get; set; }
        [Column] public string MesDeReferencia { get; set; }
        [Column] public decimal Valor { get; set; }
    }
}
