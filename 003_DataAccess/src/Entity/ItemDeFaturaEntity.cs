/*
 * Holds one billed line of a fatura as a LINQ to SQL row: IdFatura points at the fatura,
 * TipoDeOrigem with IdOrigem name the billed document, and IdContrato may be null. Every setter
 * returns early on an equal value, so NotifyPropertyChanged fires only on a real change.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A document billed by a fatura, by origin type ("NF DE SAÍDA", "NOTA FISCAL DE SERVIÇOS"...) and origin id, with the grain sale contract it is billed under.
    /// </summary>
    [Table(Name = "ItemDeFatura")]
    public class ItemDeFaturaEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        private int _idFatura;
        private string _tipoDeOrigem;
        private int _idOrigem;
        private int? _idContrato;
        private decimal _quantidade;

        /// <summary>
        /// The database assigns Id on insert, and with no Storage field named, LINQ to SQL writes
        /// the generated key back through this setter, so a new item going from 0 to its key
        /// notifies once.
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
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        [Column]
        public int IdFatura
        {
            get => _idFatura;
            set
            {
                if (_idFatura == value) return;
                _idFatura = value;
                NotifyPropertyChanged(nameof(IdFatura));
            }
        }

        [Column]
        public string TipoDeOrigem
        {
            get => _tipoDeOrigem;
            set
            {
                // Ordinal comparison is case-sensitive and treats null and an empty string as
                // different, so changing "a" to "A" or null to "" notifies.
                if (string.Equals(_tipoDeOrigem, value, StringComparison.Ordinal)) return;
                _tipoDeOrigem = value;
                NotifyPropertyChanged(nameof(TipoDeOrigem));
            }
        }

        [Column]
        public int IdOrigem
        {
            get => _idOrigem;
            set
            {
                if (_idOrigem == value) return;
                _idOrigem = value;
                NotifyPropertyChanged(nameof(IdOrigem));
            }
        }

        [Column]
        public int? IdContrato
        {
            get => _idContrato;
            set
            {
                // Equals boxes both nullable ints: null against null is equal, and null against 0
                // is not, so clearing a contract that was set notifies.
                if (Equals(_idContrato, value)) return;
                _idContrato = value;
                NotifyPropertyChanged(nameof(IdContrato));
            }
        }

        /// <summary>
        /// The quantity of the document billed by this item.
        /// </summary>
        [Column]
        public decimal Quantidade
        {
            get => _quantidade;
            set
            {
                // Decimal == compares numeric value, not scale, so setting 5.0 when 5.00 is stored
                // returns early and the stored 5.00 keeps its scale.
                if (_quantidade == value) return;
                _quantidade = value;
                NotifyPropertyChanged(nameof(Quantidade));
            }
        }
    }
}
