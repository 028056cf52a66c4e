/*
 * Maps one version row of a purchase requisition. Each column property writes its backing field
 * and raises a change notification only when the value actually differs, so equal assignments are
 * silent.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A version of a purchase requisition, numbered from 1 at each save: the requisition as saved, as JSON.
    /// </summary>
    [Table(Name = "VersaoDeRequisicaoDeCompra")]
    public class VersaoDeRequisicaoDeCompraEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idRequisicao;
        private int _numeroDaVersao;
        private DateTime _dataEHora;
        private string _dados;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdRequisicao { get => _idRequisicao; set { if (_idRequisicao == value) return; _idRequisicao = value; NotifyPropertyChanged(nameof(IdRequisicao)); } }

        [Column]
        public int NumeroDaVersao { get => _numeroDaVersao; set { if (_numeroDaVersao == value) return; _numeroDaVersao = value; NotifyPropertyChanged(nameof(NumeroDaVersao)); } }

        /// <summary>
        /// DateTime == compares ticks only, so two values of the same instant but different Kind
        /// count as equal.
        /// </summary>
        [Column]
        public DateTime DataEHora { get => _dataEHora; set { if (_dataEHora == value) return; _dataEHora = value; NotifyPropertyChanged(nameof(DataEHora)); } }

        /// <summary>
        /// Ordinal comparison: a difference in case alone is a change and notifies.
        /// </summary>
        [Column]
        public string Dados { get => _dados; set { if (String.Equals(_dados, value, StringComparison.Ordinal)) return; _dados = value; NotifyPropertyChanged(nameof(Dados)); } }
    }
}
