/*
 * Maps a quotation map header to a LINQ to SQL row. Each one-line setter returns early when the
 * value matches its backing field and otherwise calls NotifyPropertyChanged. The setters compare
 * int and DateTime with ==, the description with ordinal String.Equals and the version bytes by
 * reference.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A quotation map: what a company asks of several suppliers, with the price each one quotes for each item.
    /// </summary>
    [Table(Name = "MapaDeCotacoes")]
    public class MapaDeCotacoesEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idEmpresa;
        private DateTime _data;
        private string _descricao;

        /// <summary>
        /// The key is generated by the database on insert and copied back by LINQ to SQL.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdEmpresa { get => _idEmpresa; set { if (_idEmpresa == value) return; _idEmpresa = value; NotifyPropertyChanged(nameof(IdEmpresa)); } }

        [Column]
        public DateTime Data { get => _data; set { if (_data == value) return; _data = value; NotifyPropertyChanged(nameof(Data)); } }

        [Column]
        public string Descricao { get => _descricao; set { if (String.Equals(_descricao, value, StringComparison.Ordinal)) return; _descricao = value; NotifyPropertyChanged(nameof(Descricao)); } }
    }
}
