/*
 * Maps a company's tax row, holding its name and the ids of the two accounts used when a sale is
 * posted. Each setter skips an assignment equal to the current value, and otherwise stores it and
 * raises NotifyPropertyChanged, so listeners only hear of real changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A tax of a company with the account debited as expense and the provision account credited
    /// when a sale is posted.
    /// </summary>
    [Table(Name = "Imposto")]
    public class ImpostoEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idEmpresa;
        private string _nome;
        private int _idContaDebito;
        private int _idContaProvisao;

        /// <summary>
        /// The database generates this key on insert; it keeps the int default 0 on a new entity
        /// until submit fills it.
        /// </summary>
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
        /// LINQ to SQL checks this version column on update. Equals on byte arrays compares
        /// references, so a fresh array with equal contents still raises the notification.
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

        [Column]
        public int IdEmpresa
        {
            get => _idEmpresa;
            set
            {
                if (_idEmpresa == value) return;
                _idEmpresa = value;
                NotifyPropertyChanged(nameof(IdEmpresa));
            }
        }

        [Column]
        public string Nome
        {
            get => _nome;
            set
            {
                // The ordinal comparison is case-sensitive: changing "Abc" to "abc" counts as a
                // change and notifies.
                if (string.Equals(_nome, value, StringComparison.Ordinal)) return;
                _nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }

        /// <summary>
        /// Both account ids are non-nullable ints, so each tax row names a debit and a provision
        /// account, with 0 when left unset.
        /// </summary>
        [Column]
        public int IdContaDebito
        {
            get => _idContaDebito;
            set
            {
                if (_idContaDebito == value) return;
                _idContaDebito = value;
                NotifyPropertyChanged(nameof(IdContaDebito));
            }
        }

        [Column]
        public int IdContaProvisao
        {
            get => _idContaProvisao;
            set
            {
                if (_idContaProvisao == value) return;
                _idContaProvisao = value;
                NotifyPropertyChanged(nameof(IdContaProvisao));
            }
        }
    }
}
