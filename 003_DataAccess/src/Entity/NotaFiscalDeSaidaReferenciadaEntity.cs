using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An NF-e referenced by an outgoing invoice, by access key.
    /// </summary>
    [Table(Name = "NotaFiscalDeSaidaReferenciada")]
    public class NotaFiscalDeSaidaReferenciadaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idNota;
        private string _chaveDeAcesso;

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
        public int IdNota
        {
            get => _idNota;
            set
            {
                if (_idNota == value) return;
                _idNota = value;
                NotifyPropertyChanged(nameof(IdNota));
            }
        }

        [Column]
        public string ChaveDeAcesso
        {
            get => _chaveDeAcesso;
            set
            {
                if (string.Equals(_chaveDeAcesso, value, StringComparison.Ordinal)) return;
                _chaveDeAcesso = value;
                NotifyPropertyChanged(nameof(ChaveDeAcesso));
            }
        }

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IdNota))
                return;

            try
            {
                IdNota = (int)sender.GetType().GetProperty(nameof(IdNota)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
