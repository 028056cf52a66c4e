using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// The part of a confirmed delivery item that counts toward a grain sale contract.
    /// </summary>
    [Table(Name = "ApropriacaoDeEntregaAContratoDeVenda")]
    public class ApropriacaoDeEntregaAContratoDeVendaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idItemDeConfirmacaoDeEntrega;
        private int _idContrato;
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
        public int IdItemDeConfirmacaoDeEntrega
        {
            get => _idItemDeConfirmacaoDeEntrega;
            set
            {
                if (_idItemDeConfirmacaoDeEntrega == value) return;
                _idItemDeConfirmacaoDeEntrega = value;
                NotifyPropertyChanged(nameof(IdItemDeConfirmacaoDeEntrega));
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

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IdItemDeConfirmacaoDeEntrega))
                return;

            try
            {
                IdItemDeConfirmacaoDeEntrega = (int)sender.GetType().GetProperty(nameof(IdItemDeConfirmacaoDeEntrega)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
