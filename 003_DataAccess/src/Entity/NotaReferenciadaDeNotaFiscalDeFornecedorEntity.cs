/*
 * Maps rows of NotaReferenciadaDeNotaFiscalDeFornecedor for LINQ to SQL. Each property has a
 * change-checked setter that calls NotifyPropertyChanged only when the value differs. Id is
 * generated by the database, and TimeStamp is the row-version column used for concurrency checks.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A note a supplier's invoice refers to: another supplier's note or one of our outgoing notes.
    /// </summary>
    [Table(Name = "NotaReferenciadaDeNotaFiscalDeFornecedor")]
    public class NotaReferenciadaDeNotaFiscalDeFornecedorEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idNota;
        /// <summary>
        /// The two referenced ids are nullable and independent. Nothing in this class requires
        /// exactly one of them to be set, so either, both or neither may be null.
        /// </summary>
        private int? _idNotaDeFornecedorReferenciada;
        private int? _idNotaDeSaidaReferenciada;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdNota { get => _idNota; set { if (_idNota == value) return; _idNota = value; NotifyPropertyChanged(nameof(IdNota)); } }

        [Column]
        public int? IdNotaDeFornecedorReferenciada { get => _idNotaDeFornecedorReferenciada; set { if (Equals(_idNotaDeFornecedorReferenciada, value)) return; _idNotaDeFornecedorReferenciada = value; NotifyPropertyChanged(nameof(IdNotaDeFornecedorReferenciada)); } }

        [Column]
        public int? IdNotaDeSaidaReferenciada { get => _idNotaDeSaidaReferenciada; set { if (Equals(_idNotaDeSaidaReferenciada, value)) return; _idNotaDeSaidaReferenciada = value; NotifyPropertyChanged(nameof(IdNotaDeSaidaReferenciada)); } }
    }
}
