/*
 * Maps a link row between an outgoing invoice item and a sale contract for LINQ to SQL, with a
 * notifying setter for every column. BOChanged is the bridge to the parent: whenever the sender
 * raises a change of IdItemDeNota, it reads that value by reflection and writes it through this
 * row's own setter. This keeps the foreign key in step with a parent whose key is only known
 * later.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// The part of an invoice item delivered under a grain sale contract.
    /// </summary>
    [Table(Name = "ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVenda")]
    public class ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity : BasicEntity
    {
        /// <summary>
        /// These are the backing fields of the notifying properties; writing them directly bypasses
        /// the change notification.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private int _idItemDeNota;
        private int _idContrato;
        private decimal _quantidade;
        private decimal _valorTotal;
        private decimal _valorLiquido;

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

        /// <summary>
        /// This setter is also the target of BOChanged, so a copied key that equals the current one
        /// raises no second notification.
        /// </summary>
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
        public int IdContrato
        {
            get => _idContrato;
            set
            {
                if (_idContrato == value) return;
                _idContrato = value;
                NotifyPropertyChanged(nameof(IdContrato));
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

        [Column]
        public decimal ValorTotal
        {
            get => _valorTotal;
            set
            {
                if (_valorTotal == value) return;
                _valorTotal = value;
                NotifyPropertyChanged(nameof(ValorTotal));
            }
        }

        [Column]
        public decimal ValorLiquido
        {
            get => _valorLiquido;
            set
            {
                if (_valorLiquido == value) return;
                _valorLiquido = value;
                NotifyPropertyChanged(nameof(ValorLiquido));
            }
        }

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name filter runs before any reflection. e must not be null, because this check
            // sits outside the try.
            if (e.PropertyName != nameof(IdItemDeNota))
                return;

            // The catch swallows every failure and leaves IdItemDeNota unchanged. That covers a
            // sender without the property (a null PropertyInfo), a null sender, and a value that
            // is not an int, such as a null int?.
            try
            {
                // Example: the sender's IdItemDeNota becomes 57, so GetValue returns a boxed 57
                // and the cast unboxes it. This row's setter then stores 57 and notifies, unless
                // it already held 57.
                IdItemDeNota = (int)sender.GetType().GetProperty(nameof(IdItemDeNota)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
