using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An item of a delivery confirmation: the invoice item delivered and the quantity the client confirmed (null while not confirmed).
    /// </summary>
    [Table(Name = "ItemDeConfirmacaoDeEntrega")]
    public class ItemDeConfirmacaoDeEntregaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idConfirmacao;
        private int _idItemDeNota;
        private decimal? _quantidade;
        private decimal? _valorTotal;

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
        public int IdConfirmacao
        {
            get => _idConfirmacao;
            set
            {
                if (_idConfirmacao == value) return;
                _idConfirmacao = value;
                NotifyPropertyChanged(nameof(IdConfirmacao));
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
        public decimal? Quantidade
        {
            get => _quantidade;
            set
            {
                if (Equals(_quantidade, value)) return;
                _quantidade = value;
                NotifyPropertyChanged(nameof(Quantidade));
            }
        }

        /// <summary>
        /// The value the client confirmed; null when only the quantity was confirmed.
        /// </summary>
        [Column]
        public decimal? ValorTotal
        {
            get => _valorTotal;
            set
            {
                if (_valorTotal == value) return;
                _valorTotal = value;
                NotifyPropertyChanged(nameof(ValorTotal));
            }
        }

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IdConfirmacao))
                return;

            try
            {
                IdConfirmacao = (int)sender.GetType().GetProperty(nameof(IdConfirmacao)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
