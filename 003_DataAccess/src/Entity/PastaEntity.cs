/*
 * Maps one Pasta row to LINQ to SQL with a database-generated Id, a row-version TimeStamp and a
 * Nome, and each setter notifies only on a real change.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A folder of the document manager.
    /// </summary>
    [Table(Name = "Pasta")]
    public class PastaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private string _nome;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        /// <summary>
        /// The ordinal comparison makes a rename that changes only letter case a real change that
        /// is stored and notified.
        /// </summary>
        [Column]
        public string Nome { get => _nome; set { if (String.Equals(_nome, value, StringComparison.Ordinal)) return; _nome = value; NotifyPropertyChanged(nameof(Nome)); } }
    }
}
