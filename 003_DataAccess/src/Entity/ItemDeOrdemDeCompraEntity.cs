/*
 * Maps a row of the ItemDeOrdemDeCompra table to a LINQ to SQL entity. The first eight properties
 * use a guarded setter: it returns early when the value is unchanged, and otherwise stores it and
 * calls NotifyPropertyChanged. The last six are auto-properties that store without notifying. Id
 * comes from the database, and TimeStamp is the row version LINQ to SQL checks on update.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An item of a purchase order: product, unit, quantity and unit value.
    /// </summary>
    [Table(Name = "ItemDeOrdemDeCompra")]
    public class ItemDeOrdemDeCompraEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idOrdem;
        private int? _idItem;
        private string _descricao;
        private int? _idUnidadeDeMedida;
        private decimal _quantidade;
        private decimal _valorUnitario;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        /// <summary>
        /// Parent order key. It is non-nullable, so it reads 0 until set.
        /// </summary>
        [Column]
        public int IdOrdem { get => _idOrdem; set { if (_idOrdem == value) return; _idOrdem = value; NotifyPropertyChanged(nameof(IdOrdem)); } }

        [Column]
        public int? IdItem { get => _idItem; set { if (Equals(_idItem, value)) return; _idItem = value; NotifyPropertyChanged(nameof(IdItem)); } }

        /// <summary>
        /// Ordinal, case-sensitive compare. Null and empty count as different values.
        /// </summary>
        [Column]
        public string Descricao { get => _descricao; set { if (String.Equals(_descricao, value, StringComparison.Ordinal)) return; _descricao = value; NotifyPropertyChanged(nameof(Descricao)); } }

        [Column]
        public int? IdUnidadeDeMedida { get => _idUnidadeDeMedida; set { if (Equals(_idUnidadeDeMedida, value)) return; _idUnidadeDeMedida = value; NotifyPropertyChanged(nameof(IdUnidadeDeMedida)); } }

        [Column]
        public decimal Quantidade { get => _quantidade; set { if (_quantidade == value) return; _quantidade = value; NotifyPropertyChanged(nameof(Quantidade)); } }

        [Column]
        public decimal ValorUnitario { get => _valorUnitario; set { if (_valorUnitario == value) return; _valorUnitario = value; NotifyPropertyChanged(nameof(ValorUnitario)); } }

        /// <summary>
        /// These six are auto-properties. Changes are stored without calling NotifyPropertyChanged,
        /// so a PropertyChanged listener never hears about them.
        /// </summary>
        [Column] public string Destino { get; set; }
        [Column] public int? IdCultura { get; set; }
        [Column] public int? IdOperacaoAgricola { get; set; }
        [Column] public int? IdItemDeImobilizado { get; set; }
        [Column] public decimal ValorDoDesconto { get; set; }
        [Column] public decimal ValorRateioDesconto { get; set; }
    }
}
