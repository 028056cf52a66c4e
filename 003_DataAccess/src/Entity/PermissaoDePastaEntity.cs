/*
 * Maps one LINQ to SQL row linking a folder (IdPasta) to a user (IdUsuario) with an Autorizado
 * flag. Each setter compares the new value with its backing field and returns early when they are
 * equal, so the inherited NotifyPropertyChanged runs only on a real change.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// Whether a user may open a folder of the document manager.
    /// </summary>
    [Table(Name = "PermissaoDePasta")]
    public class PermissaoDePastaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idPasta;
        private int _idUsuario;
        private bool _autorizado;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// Arrays are compared by reference, so assigning a new byte array with the same contents
        /// still counts as a change and raises the notification.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public int IdPasta { get => _idPasta; set { if (_idPasta == value) return; _idPasta = value; NotifyPropertyChanged(nameof(IdPasta)); } }

        [Column]
        public int IdUsuario { get => _idUsuario; set { if (_idUsuario == value) return; _idUsuario = value; NotifyPropertyChanged(nameof(IdUsuario)); } }

        [Column]
        public bool Autorizado { get => _autorizado; set { if (_autorizado == value) return; _autorizado = value; NotifyPropertyChanged(nameof(Autorizado)); } }
    }
}
