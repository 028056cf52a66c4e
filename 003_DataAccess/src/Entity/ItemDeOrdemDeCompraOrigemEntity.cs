/*
 * Maps a row of the ItemDeOrdemDeCompraOrigem table that links one order item key to one
 * requisition item key with a quantity. Each setter stores the value and calls
 * NotifyPropertyChanged only when it differs.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A purchase requisition item a purchase order item comes from, with the quantity requested.
    /// </summary>
    [Table(Name = "ItemDeOrdemDeCompraOrigem")]
    public class ItemDeOrdemDeCompraOrigemEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idItemDeOrdem;
        private int _idItemDeRequisicao;
        private decimal _quantidade;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        /// <summary>
        /// Both link keys are non-nullable and read 0 until set. Nothing here checks that a pair
        /// appears only once.
        /// </summary>
        [Column]
        public int IdItemDeOrdem { get => _idItemDeOrdem; set { if (_idItemDeOrdem == value) return; _idItemDeOrdem = value; NotifyPropertyChanged(nameof(IdItemDeOrdem)); } }

        [Column]
        public int IdItemDeRequisicao { get => _idItemDeRequisicao; set { if (_idItemDeRequisicao == value) return; _idItemDeRequisicao = value; NotifyPropertyChanged(nameof(IdItemDeRequisicao)); } }

        /// <summary>
        /// Compared with decimal ==, so assigning 2.00m over 2m is treated as no change.
        /// </summary>
        [Column]
        public decimal Quantidade { get => _quantidade; set { if (_quantidade == value) return; _quantidade = value; NotifyPropertyChanged(nameof(Quantidade)); } }
    }
}
