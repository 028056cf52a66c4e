using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A field (lavoura) an invoice item's product came from, with its share of the item.
    /// </summary>
    [Table(Name = "LavouraDeOrigemDeNotaFiscalDeSaida")]
    public class LavouraDeOrigemDeNotaFiscalDeSaidaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idItemDeNota;
        private int _idLavoura;
        private decimal _percentagem;
        private decimal _quantidade;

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
        public int IdItemDeNota
        {
            get => _idItemDeNota;
            set
            {
                if (_idItemDeNota == value) return;
                _idItemDeNota = value;
                NotifyPropertyChanged(nameof(IdItemDeNota));
            }
        }

        [Column]
        public int IdLavoura
        {
            get => _idLavoura;
            set
            {
                if (_idLavoura == value) return;
                _idLavoura = value;
                NotifyPropertyChanged(nameof(IdLavoura));
            }
        }

        [Column]
        public decimal Percentagem
        {
            get => _percentagem;
            set
            {
                if (_percentagem == value) return;
                _percentagem = value;
                NotifyPropertyChanged(nameof(Percentagem));
            }
        }

        [Column]
        public decimal Quantidade
        {
            get => _quantidade;
            set
            {
                if (_quantidade == value) return;
                _quantidade = value;
                NotifyPropertyChanged(nameof(Quantidade));
            }
        }

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IdItemDeNota))
                return;

            try
            {
                IdItemDeNota = (int)sender.GetType().GetProperty(nameof(IdItemDeNota)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
