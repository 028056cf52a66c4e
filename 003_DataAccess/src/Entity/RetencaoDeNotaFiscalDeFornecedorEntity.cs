/*
 * Maps one LINQ to SQL row of RetencaoDeNotaFiscalDeFornecedor to an entity. Each setter stores
 * the value and calls NotifyPropertyChanged only when the value differs from the current one. Id
 * and TimeStamp override members of BasicEntity, and the other properties map to columns named
 * after them.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A tax withheld on a supplier's invoice, by name.
    /// </summary>
    [Table(Name = "RetencaoDeNotaFiscalDeFornecedor")]
    public class RetencaoDeNotaFiscalDeFornecedorEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idNota;
        private string _nomeDoImposto;
        private decimal _percentagem;
        private decimal _valor;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// Version column that LINQ to SQL compares on update to detect concurrent edits. Equals
        /// compares array references, so a new array with the same bytes still notifies.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdNota { get => _idNota; set { if (_idNota == value) return; _idNota = value; NotifyPropertyChanged(nameof(IdNota)); } }

        [Column]
        public string NomeDoImposto { get => _nomeDoImposto; set { if (String.Equals(_nomeDoImposto, value, StringComparison.Ordinal)) return; _nomeDoImposto = value; NotifyPropertyChanged(nameof(NomeDoImposto)); } }

        [Column]
        public decimal Percentagem { get => _percentagem; set { if (_percentagem == value) return; _percentagem = value; NotifyPropertyChanged(nameof(Percentagem)); } }

        [Column]
        public decimal Valor { get => _valor; set { if (_valor == value) return; _valor = value; NotifyPropertyChanged(nameof(Valor)); } }
    }
}
