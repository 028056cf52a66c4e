/*
 * Maps one PermissaoDeAcessoANaturezaDeOperacao row to LINQ to SQL by pairing IdNatureza with
 * IdUsuario. It uses underscore backing fields, and its setters call NotifyPropertyChanged only
 * after a real change.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// Grants a user the use of an operation nature (when CONTROLAR_ACESSO_POR_NATUREZA_DE_OPERACAO is on).
    /// </summary>
    [Table(Name = "PermissaoDeAcessoANaturezaDeOperacao")]
    public class PermissaoDeAcessoANaturezaDeOperacaoEntity : BasicEntity
    {
        /// <summary>
        /// The fields start at their defaults, with zero ids and a null TimeStamp, until LINQ to
        /// SQL loads the row or fills the generated values on insert.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private int _idNatureza;
        private int _idUsuario;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// LINQ to SQL compares this version on update and delete, and a mismatch means the row was
        /// changed elsewhere after it was read.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        /// <summary>
        /// The ids are plain ints, so zero is accepted, and this class does not check the pair for
        /// duplicates.
        /// </summary>
        [Column]
        public int IdNatureza
        {
            get => _idNatureza;
            set
            {
                if (_idNatureza == value) return;
                _idNatureza = value;
                NotifyPropertyChanged(nameof(IdNatureza));
            }
        }

        [Column]
        public int IdUsuario
        {
            get => _idUsuario;
            set
            {
                if (_idUsuario == value) return;
                _idUsuario = value;
                NotifyPropertyChanged(nameof(IdUsuario));
            }
        }
    }
}
