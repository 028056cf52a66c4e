/*
 * Maps a CotacaoDeItemDeMapa row for LINQ to SQL, pairing one map item and one supplier with a
 * unit price. Each property is written on one line but follows the same pattern: return if equal,
 * otherwise store the field and call NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// The unit price a supplier of the map quotes for an item.
    /// </summary>
    [Table(Name = "CotacaoDeItemDeMapa")]
    public class CotacaoDeItemDeMapaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idItemDoMapa;
        private int _idFornecedor;
        private decimal _valorUnitario;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        /// <summary>
        /// Both ids are required ints; this class does not enforce that an item and supplier pair
        /// is unique.
        /// </summary>
        [Column]
        public int IdItemDoMapa { get => _idItemDoMapa; set { if (_idItemDoMapa == value) return; _idItemDoMapa = value; NotifyPropertyChanged(nameof(IdItemDoMapa)); } }

        [Column]
        public int IdFornecedor { get => _idFornecedor; set { if (_idFornecedor == value) return; _idFornecedor = value; NotifyPropertyChanged(nameof(IdFornecedor)); } }

        /// <summary>
        /// Decimal comparison ignores trailing zeros, so replacing 10 with 10.0 raises no
        /// notification.
        /// </summary>
        [Column]
        public decimal ValorUnitario { get => _valorUnitario; set { if (_valorUnitario == value) return; _valorUnitario = value; NotifyPropertyChanged(nameof(ValorUnitario)); } }
    }
}
