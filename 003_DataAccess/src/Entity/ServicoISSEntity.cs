/*
 * Maps one ServicoISS row for LINQ to SQL as three text codes and a description, plus an identity
 * key and a version column. Each setter returns early when the new value equals the stored one, so
 * NotifyPropertyChanged is called only for real changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A service of the ISS list (LC 116) with its CNAE and municipal codes.
    /// </summary>
    [Table(Name = "ServicoISS")]
    public class ServicoISSEntity : BasicEntity
    {
        /// <summary>
        /// Backing fields for the mapped properties; the string fields stay null until they are set
        /// or loaded.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private string _codigo;
        private string _codigoCnae;
        private string _codigoMunicipal;
        private string _descricao;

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
        /// Version column that LINQ to SQL compares on update to detect concurrent edits. Equals on
        /// arrays compares references, so a new array holding the same bytes still raises the
        /// notification.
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
        public string Codigo
        {
            get => _codigo;
            set
            {
                // Ordinal, case-sensitive comparison with no culture rules: setting "a1" over "A1"
                // notifies, and replacing null with any text counts as a change.
                if (string.Equals(_codigo, value, StringComparison.Ordinal)) return;
                _codigo = value;
                NotifyPropertyChanged(nameof(Codigo));
            }
        }

        [Column]
        public string CodigoCnae
        {
            get => _codigoCnae;
            set
            {
                if (string.Equals(_codigoCnae, value, StringComparison.Ordinal)) return;
                _codigoCnae = value;
                NotifyPropertyChanged(nameof(CodigoCnae));
            }
        }

        [Column]
        public string CodigoMunicipal
        {
            get => _codigoMunicipal;
            set
            {
                if (string.Equals(_codigoMunicipal, value, StringComparison.Ordinal)) return;
                _codigoMunicipal = value;
                NotifyPropertyChanged(nameof(CodigoMunicipal));
            }
        }

        [Column]
        public string Descricao
        {
            get => _descricao;
            set
            {
                if (string.Equals(_descricao, value, StringComparison.Ordinal)) return;
                _descricao = value;
                NotifyPropertyChanged(nameof(Descricao));
            }
        }
    }
}
