/*
 * Maps a ContratoDeVendaDeGraos row for LINQ to SQL. It holds the grain sale's identifiers, its
 * type and grading criterion, the agreed price, the negotiated volume and the gross total, plus
 * the company, client, crop year and stock item it refers to. Each column property keeps a private
 * backing field, and its setter returns when the value is unchanged and otherwise stores it and
 * calls NotifyPropertyChanged. No property derives another: ValorTotalBruto is stored as given and
 * is not recomputed here from PrecoPorKg and VolumeNegociado.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A grain sale contract: its number, the client's own contract number and the weight and grading criterion of the deliveries.
    /// </summary>
    [Table(Name = "ContratoDeVendaDeGraos")]
    public class ContratoDeVendaDeGraosEntity : BasicEntity
    {
        /// <summary>
        /// Backing fields, one per column property; their defaults (0, null, false) are what a new
        /// instance reports before it is filled.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private string _numero;
        private string _numeroDoContratoDoCliente;
        private string _criterio;
        private string _tipo;
        private decimal _precoPorKg;
        private decimal _volumeNegociado;
        private decimal _valorTotalBruto;
        private int? _idEmpresa;
        private int? _idCliente;
        private int? _idAnoAgricola;
        private int? _idItemDeEstoque;
        private bool _isEntregaAutorizada;

        /// <summary>
        /// The database generates Id on insert and LINQ to SQL copies it back, so it is 0 on a new
        /// instance that has not been submitted.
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

        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                // object.Equals on two arrays compares references, so assigning a new array with
                // identical bytes still stores it and notifies.
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        [Column]
        public string Numero
        {
            get => _numero;
            set
            {
                // Ordinal comparison: "c-10" and "C-10" are different numbers, and null differs
                // from an empty string.
                if (string.Equals(_numero, value, StringComparison.Ordinal)) return;
                _numero = value;
                NotifyPropertyChanged(nameof(Numero));
            }
        }

        [Column]
        public string NumeroDoContratoDoCliente
        {
            get => _numeroDoContratoDoCliente;
            set
            {
                if (string.Equals(_numeroDoContratoDoCliente, value, StringComparison.Ordinal)) return;
                _numeroDoContratoDoCliente = value;
                NotifyPropertyChanged(nameof(NumeroDoContratoDoCliente));
            }
        }

        [Column]
        public string Criterio
        {
            get => _criterio;
            set
            {
                if (string.Equals(_criterio, value, StringComparison.Ordinal)) return;
                _criterio = value;
                NotifyPropertyChanged(nameof(Criterio));
            }
        }

        /// <summary>
        /// The kind of contract (Constants.Constants.TipoDeContratoDeVendaDeGraos).
        /// </summary>
        [Column]
        public string Tipo
        {
            get => _tipo;
            set
            {
                if (string.Equals(_tipo, value, StringComparison.Ordinal)) return;
                _tipo = value;
                NotifyPropertyChanged(nameof(Tipo));
            }
        }

        /// <summary>
        /// The agreed price per Kg (fixed-price contracts).
        /// </summary>
        [Column]
        public decimal PrecoPorKg
        {
            get => _precoPorKg;
            set
            {
                // Decimal equality ignores scale, so setting 1.50 where 1.5 is stored returns
                // early without notifying.
                if (_precoPorKg == value) return;
                _precoPorKg = value;
                NotifyPropertyChanged(nameof(PrecoPorKg));
            }
        }

        /// <summary>
        /// The quantity negotiated, in Kg.
        /// </summary>
        [Column]
        public decimal VolumeNegociado
        {
            get => _volumeNegociado;
            set
            {
                if (_volumeNegociado == value) return;
                _volumeNegociado = value;
                NotifyPropertyChanged(nameof(VolumeNegociado));
            }
        }

        [Column]
        public decimal ValorTotalBruto
        {
            get => _valorTotalBruto;
            set
            {
                // ValorTotalBruto does not follow price and volume: with 0.80 per Kg and 30000 Kg
                // it keeps whatever was last assigned, not 24000, unless a caller sets it.
                if (_valorTotalBruto == value) return;
                _valorTotalBruto = value;
                NotifyPropertyChanged(nameof(ValorTotalBruto));
            }
        }

        [Column]
        public int? IdEmpresa
        {
            get => _idEmpresa;
            set
            {
                // The nullable ids go through object.Equals, which boxes both sides; null equals
                // null and 3 equals 3, the same result as the lifted == used elsewhere.
                if (Equals(_idEmpresa, value)) return;
                _idEmpresa = value;
                NotifyPropertyChanged(nameof(IdEmpresa));
            }
        }

        [Column]
        public int? IdCliente
        {
            get => _idCliente;
            set
            {
                if (Equals(_idCliente, value)) return;
                _idCliente = value;
                NotifyPropertyChanged(nameof(IdCliente));
            }
        }

        [Column]
        public int? IdAnoAgricola
        {
            get => _idAnoAgricola;
            set
            {
                if (Equals(_idAnoAgricola, value)) return;
                _idAnoAgricola = value;
                NotifyPropertyChanged(nameof(IdAnoAgricola));
            }
        }

        [Column]
        public int? IdItemDeEstoque
        {
            get => _idItemDeEstoque;
            set
            {
                if (Equals(_idItemDeEstoque, value)) return;
                _idItemDeEstoque = value;
                NotifyPropertyChanged(nameof(IdItemDeEstoque));
            }
        }

        [Column]
        public bool IsEntregaAutorizada
        {
            get => _isEntregaAutorizada;
            set
            {
                // IsEntregaAutorizada is false on a new instance until it is explicitly set.
                if (_isEntregaAutorizada == value) return;
                _isEntregaAutorizada = value;
                NotifyPropertyChanged(nameof(IsEntregaAutorizada));
            }
        }
    }
}
