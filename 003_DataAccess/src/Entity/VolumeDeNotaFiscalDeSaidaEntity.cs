/*
 * Maps one volume group of an outgoing invoice, with setters that notify only on a real change.
 * BOChanged lets the entity follow its business object: when that object raises PropertyChanged
 * for IdNota, the new parent key is read by reflection and copied here. It must be subscribed
 * before the business object receives its key, or the copy is missed.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A group of transported volumes of an outgoing invoice.
    /// </summary>
    [Table(Name = "VolumeDeNotaFiscalDeSaida")]
    public class VolumeDeNotaFiscalDeSaidaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idNota;
        private string _especie;
        /// <summary>
        /// The weights and the count are nullable: a volume may be saved without them.
        /// </summary>
        private decimal? _pesoBruto;
        private decimal? _pesoLiquido;
        private int? _quantidade;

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
        public string Especie
        {
            get => _especie;
            set
            {
                if (string.Equals(_especie, value, StringComparison.Ordinal)) return;
                _especie = value;
                NotifyPropertyChanged(nameof(Especie));
            }
        }

        [Column]
        public decimal? PesoBruto
        {
            get => _pesoBruto;
            set
            {
                // Equals on two boxed nullable decimals compares by value, and null to null counts
                // as equal, so no notification fires.
                if (Equals(_pesoBruto, value)) return;
                _pesoBruto = value;
                NotifyPropertyChanged(nameof(PesoBruto));
            }
        }

        [Column]
        public decimal? PesoLiquido
        {
            get => _pesoLiquido;
            set
            {
                if (Equals(_pesoLiquido, value)) return;
                _pesoLiquido = value;
                NotifyPropertyChanged(nameof(PesoLiquido));
            }
        }

        [Column]
        public int? Quantidade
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
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the IdNota notification matters; any other property name, or a null name,
            // returns at once.
            if (e.PropertyName != nameof(IdNota))
                return;

            try
            {
                // A missing property, a null value or a value that is not an int throws inside the
                // try and leaves IdNota unchanged. A matching value still triggers this class's
                // own notification only if it differs.
                IdNota = (int)sender.GetType().GetProperty(nameof(IdNota)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
