/*
 * Maps one item of a quotation map for LINQ to SQL. Each property is a column written through a
 * one-line setter that returns early on an equal value and otherwise stores it and calls
 * NotifyPropertyChanged. IdMapa is required, while the requisition item, stock item and unit are
 * nullable links stored as given.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An item of a quotation map, from a purchase requisition item or typed in.
    /// </summary>
    [Table(Name = "ItemDeMapaDeCotacoes")]
    public class ItemDeMapaDeCotacoesEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idMapa;
        private int? _idItemDeRequisicao;
        private int? _idItemDeEstoque;
        private string _descricao;
        private int? _idUnidadeDeMedida;
        private decimal _quantidade;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// Version column that LINQ to SQL checks on update and delete to catch a concurrent edit.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdMapa { get => _idMapa; set { if (_idMapa == value) return; _idMapa = value; NotifyPropertyChanged(nameof(IdMapa)); } }

        /// <summary>
        /// The setters do not tie IdItemDeRequisicao, IdItemDeEstoque and Descricao together, so
        /// any mix of them, all null included, is stored.
        /// </summary>
        [Column]
        public int? IdItemDeRequisicao { get => _idItemDeRequisicao; set { if (Equals(_idItemDeRequisicao, value)) return; _idItemDeRequisicao = value; NotifyPropertyChanged(nameof(IdItemDeRequisicao)); } }

        [Column]
        public int? IdItemDeEstoque { get => _idItemDeEstoque; set { if (Equals(_idItemDeEstoque, value)) return; _idItemDeEstoque = value; NotifyPropertyChanged(nameof(IdItemDeEstoque)); } }

        /// <summary>
        /// Ordinal comparison: only an exact character match, case included, skips the
        /// notification.
        /// </summary>
        [Column]
        public string Descricao { get => _descricao; set { if (String.Equals(_descricao, value, StringComparison.Ordinal)) return; _descricao = value; NotifyPropertyChanged(nameof(Descricao)); } }

        [Column]
        public int? IdUnidadeDeMedida { get => _idUnidadeDeMedida; set { if (Equals(_idUnidadeDeMedida, value)) return; _idUnidadeDeMedida = value; NotifyPropertyChanged(nameof(IdUnidadeDeMedida)); } }

        /// <summary>
        /// Decimal == compares values, so 3.0 replacing 3 returns early.
        /// </summary>
        [Column]
        public decimal Quantidade { get => _quantidade; set { if (_quantidade == value) return; _quantidade = value; NotifyPropertyChanged(nameof(Quantidade)); } }
    }
}
