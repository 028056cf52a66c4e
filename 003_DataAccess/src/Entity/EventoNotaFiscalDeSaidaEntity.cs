/*
 * LINQ to SQL mapping of an NF-e event on an outgoing invoice, tied to the invoice by IdNota. It
 * holds the event type and name, time, status code, protocol number and the returned XML. Every
 * column setter stores into a private field and raises PropertyChanged only when the value
 * differs. BOChanged is the link to the business object: it copies IdNota over by reflection
 * whenever that object reports the property changed.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An NF-e event of an outgoing invoice registered with SEFAZ (cancellation, correction letter...), with the XML returned.
    /// </summary>
    [Table(Name = "EventoNotaFiscalDeSaida")]
    public class EventoNotaFiscalDeSaidaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idNota;
        private string _tipoDeEvento;
        private string _nomeEvento;
        private DateTime _dataEHora;
        private string _codigoSituacao;
        private string _numeroProtocolo;
        private string _arquivoXml;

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
        /// This is a plain int parent key, so a new instance reads 0 until it is set, either
        /// directly or through BOChanged.
        /// </summary>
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
        public string TipoDeEvento
        {
            get => _tipoDeEvento;
            set
            {
                if (string.Equals(_tipoDeEvento, value, StringComparison.Ordinal)) return;
                _tipoDeEvento = value;
                NotifyPropertyChanged(nameof(TipoDeEvento));
            }
        }

        [Column]
        public string NomeEvento
        {
            get => _nomeEvento;
            set
            {
                if (string.Equals(_nomeEvento, value, StringComparison.Ordinal)) return;
                _nomeEvento = value;
                NotifyPropertyChanged(nameof(NomeEvento));
            }
        }

        [Column]
        public DateTime DataEHora
        {
            get => _dataEHora;
            set
            {
                if (_dataEHora == value) return;
                _dataEHora = value;
                NotifyPropertyChanged(nameof(DataEHora));
            }
        }

        [Column]
        public string CodigoSituacao
        {
            get => _codigoSituacao;
            set
            {
                if (string.Equals(_codigoSituacao, value, StringComparison.Ordinal)) return;
                _codigoSituacao = value;
                NotifyPropertyChanged(nameof(CodigoSituacao));
            }
        }

        [Column]
        public string NumeroProtocolo
        {
            get => _numeroProtocolo;
            set
            {
                if (string.Equals(_numeroProtocolo, value, StringComparison.Ordinal)) return;
                _numeroProtocolo = value;
                NotifyPropertyChanged(nameof(NumeroProtocolo));
            }
        }

        /// <summary>
        /// The full returned XML is kept as one string and compared ordinally. Assigning identical
        /// text raises nothing, while any single-character difference raises PropertyChanged.
        /// </summary>
        [Column]
        public string ArquivoXml
        {
            get => _arquivoXml;
            set
            {
                if (string.Equals(_arquivoXml, value, StringComparison.Ordinal)) return;
                _arquivoXml = value;
                NotifyPropertyChanged(nameof(ArquivoXml));
            }
        }

        /// <summary>
        /// Subscribed to the business object's PropertyChanged: when the parent key reaches the
        /// business object (a new parent gets its Id at submit), it is copied here before this
        /// row is inserted. A sender without the property is ignored.
        /// </summary>
        public void BOChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the IdNota notification matters here. The ordinal name check returns early for
            // every other property, so unrelated edits on the business object do nothing.
            if (e.PropertyName != nameof(IdNota))
                return;

            // The sender's IdNota is read by reflection and unboxed to int. A null value, or a
            // boxed type other than int, makes the cast throw. Like a missing property, that
            // exception is swallowed, and IdNota keeps its previous value.
            try
            {
                // The assignment goes through the IdNota setter, so this entity raises
                // PropertyChanged only when the key actually changes. For example, a sender key of
                // 57 over a stored 0 notifies, but 57 over 57 does not.
                IdNota = (int)sender.GetType().GetProperty(nameof(IdNota)).GetValue(sender, null);
            }
            catch { }
        }
    }
}
